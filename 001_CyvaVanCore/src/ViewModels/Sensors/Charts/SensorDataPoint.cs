/*
 * Holds one chart point whose X and Y raise change notifications. This lets `SensorDataSeries`
 * shift values in place and have bound charts redraw.
 */
namespace CyvaVan.Core.ViewModels.Sensors.Charts
{
    using GalaSoft.MvvmLight;

    public class SensorDataPoint : ObservableObject
    {
        private int x;
        private double y;

        public SensorDataPoint(int valueX = 0, double valueY = 0)
        {
            this.X = valueX;
            this.Y = valueY;
        }

        public int X
        {
            get => this.x;
            set => this.Set(ref this.x, value);
        }

        public double Y
        {
            get => this.y;
            set => this.Set(ref this.y, value);
        }
    }
}
