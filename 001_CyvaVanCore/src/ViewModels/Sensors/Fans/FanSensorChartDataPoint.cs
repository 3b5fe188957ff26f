/*
 * Represents one observable point of a fan curve. Changing either coordinate raises
 * PropertyChanged; when the point belongs to a FanChartSensorPointsCollection, that collection
 * then re-spaces all points around it.
 */
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Utils;
using GalaSoft.MvvmLight;

namespace CyvaVan.Core.ViewModels.Sensors.Fans
{
    public class FanSensorChartDataPoint : ObservableObject
    {
        private double temperature;
        private double percentage;

        /// <summary>
        /// Defaults to 20 degrees and 25 percent.
        /// </summary>
        public FanSensorChartDataPoint()
            : this(20, 25)
        {
        }

        public FanSensorChartDataPoint(double initTemp, double initPercentage)
        {
            this.Temperature = initTemp;
            this.Percentage = initPercentage;
        }

        public FanChartSensorPointsCollection ParentCollection { get; set; }

        public double Temperature
        {
            get { return this.temperature; }

            set
            {
                this.Set(ref temperature, value);
                // Runs even when Set reports no change, so assigning the same value still triggers
                // an adjustment pass.
                this.AdjustsPointCollection();
            }
        }

        public double Percentage
        {
            get { return this.percentage; }

            set
            {
                this.Set(ref percentage, value);
                this.AdjustsPointCollection();
            }
        }

        private void AdjustsPointCollection()
        {
            if (this.ParentCollection != null)
            {
                this.ParentCollection.AdjustPointsLocations(this);
            }
        }
    }
}
