/*
 * Holds the live chart state for one float-valued sensor. A SensorDataSeries stores the points,
 * while this class tracks two pairs of Y bounds: the axis range (MinimumY/MaximumY) and the
 * displayed min/max readings (DisplayMinimum/DisplayMaximum). OnNextValue widens both pairs before
 * the value is handed to the series, and the two reset methods collapse or recompute them. Every
 * bound setter calls MvvmLight Set with broadcast off, so a change only raises PropertyChanged.
 */
using GalaSoft.MvvmLight;
using System.Linq;
using System.Collections.ObjectModel;
using System.Runtime;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.Services;

namespace CyvaVan.Core.ViewModels.Sensors.Charts
{
    public class SensorChartViewModel : ViewModelBase
    {
        /// <summary>
        /// Owns the plotted points and the last received value; its LastValue tells the bounds
        /// logic whether a previous sample exists.
        /// </summary>
        private readonly SensorDataSeries dataAggregator;
        private readonly FloatValueSensorViewModelBase parent;
        private double minY;
        private double maxY;
        private double displayMinimum;
        private double displayMaximum;

        public SensorChartViewModel(FloatValueSensorViewModelBase parentSensor, IAppCommonServices services)
        {
            this.parent = parentSensor;
            dataAggregator = new SensorDataSeries(services);
        }

        public ObservableCollection<SensorDataPoint> SeriesData
        {
            get
            { 
                return this.dataAggregator.Data;
            }
        }

        public SensorDataSeries DataSeries
        {
            get
            {
                return this.dataAggregator;
            }
        }

        /// <summary>
        /// The X axis range is fixed at 0 to 29 and does not follow the data.
        /// </summary>
        public double MinimumX
        {
            get
            {
                return 0;
            }
        }
        public double MaximumX
        {
            get
            {
                return 29;
            }
        }
        public double MinimumY
        {
            get
            {
                return minY;
            }
            set
            {
                Set(ref minY, value, false);
            }
        }
        public double MaximumY
        {
            get
            {
                return maxY;
            }
            set
            {
                Set(ref maxY, value, false);
            }
        }

        public double DisplayMinimum
        {
            get
            {
                return displayMinimum;
            }
            set
            {
                Set(ref displayMinimum, value, false);
            }
        }

        public double DisplayMaximum
        {
            get
            {
                return displayMaximum;
            }
            set
            {
                Set(ref displayMaximum, value, false);
            }
        }

        /// <summary>
        /// Order matters here: both bound updates test LastValue.HasValue, which must reflect the
        /// state before this sample is stored, so the series is fed last.
        /// </summary>
        public void OnNextValue(double value)
        {
            this.UpdateAxis(value);
            this.UpdateMinMaxValues(value);
            this.SetAggregatorValue(value);
        }

        public void ResetMinMax()
        {
            this.DoResetDisplayMinMax();
            this.DoResetCurrentAxisMinMaxValues();
        }

        public void ResetChartData()
        {
            this.dataAggregator.ResetData();
            this.DoResetDisplayMinMax();
        }

        /// <summary>
        /// Collapses both displayed bounds onto the latest value, so later samples widen them from
        /// there. For example, a last value of 42.5 gives DisplayMinimum = DisplayMaximum = 42.5.
        /// With no last value the bounds are left as they were.
        /// </summary>
        private void DoResetDisplayMinMax()
        {
            if (this.dataAggregator.LastValue != null)
            {
                this.DisplayMaximum = this.DisplayMinimum = this.dataAggregator.LastValue.Value;
            }
        }

        private void UpdateAxis(double value)
        {
            // The third argument says whether a previous sample exists, so the first sample is
            // handled apart from later ones.
            this.MinimumY = MathUtil.ConditionalMin(this.MinimumY, value, this.dataAggregator.LastValue.HasValue);
            this.MaximumY = MathUtil.ConditionalMax(this.MaximumY, value, this.dataAggregator.LastValue.HasValue);
        }

        private void UpdateMinMaxValues(double value)
        {
            this.DisplayMinimum = MathUtil.ConditionalMin(this.DisplayMinimum, value, this.dataAggregator.LastValue.HasValue);
            this.DisplayMaximum = MathUtil.ConditionalMax(this.DisplayMaximum, value, this.dataAggregator.LastValue.HasValue);
        }

        private void SetAggregatorValue(double value)
        {
            this.dataAggregator.OnNextValue(value);
        }

        private void DoResetCurrentAxisMinMaxValues()
        {
            // Recomputes the axis range from the stored points: Y values 10, 30 and 20 give
            // MinimumY 10 and MaximumY 30, and an empty series sets both to 0. The query is lazy
            // and is enumerated once each by Any, Min and Max.
            var yValues = this.dataAggregator.Data.Select(p => p.Y);
            if (yValues.Any())
            {
                this.MinimumY = yValues.Min();
                this.MaximumY = yValues.Max();
            }
            else
            {
                this.MinimumY = this.MaximumY = 0;
            }
        }
    }
}
