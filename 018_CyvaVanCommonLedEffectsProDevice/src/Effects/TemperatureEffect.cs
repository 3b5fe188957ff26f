/*
 * Maps a measured temperature to one color for the whole strip. SetTemperature stores the reading
 * in hundredths, and each frame moves a smoothed value toward that reading. The frame then picks
 * or interpolates a color from the group's three colors, using the group's three thresholds, which
 * are also scaled to hundredths.
 */
namespace CyvaVan.Common.LedEffects.ProDevices.Effects
{
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.Led;

    internal sealed class TemperatureEffect : BaseEffect
    {
        private int temperature;
        private int colorTemperature;

        public TemperatureEffect(LedStripGroup group, LedStripMode mode) : base(group, mode)
        {
        }

        internal void SetTemperature(double temp)
        {
            // The cast truncates toward zero, so 23.456 becomes 2345.
            this.temperature = (int)(temp * 100);
        }

        protected override void GenerateNextFrame()
        {
            var resColor = new RgbColor();
            var temp1 = (ushort)(this.Group.TempFirst * 100);
            var temp2 = (ushort)(this.Group.TempSecond * 100);
            var temp3 = (ushort)(this.Group.TempThird * 100);

            // Zero means there is no smoothed value yet, so the first frame takes the reading
            // directly instead of climbing up from zero.
            if (this.colorTemperature == 0)
            {
                this.colorTemperature = this.temperature;
            }
            else
            {
                // Each frame closes 5% of the gap; for example, 2000 moving toward 3000 gives
                // 2050.
                this.colorTemperature = (int)(this.colorTemperature * 0.95 + this.temperature * 0.05);
            }

            // A negative smoothed value matches no branch and leaves the default color.
            if (0 <= this.colorTemperature && this.colorTemperature < temp1)
            {
                resColor = this.Group.ColorFirst;
            }
            else if (temp1 <= this.colorTemperature && this.colorTemperature < temp2)
            {
                // Each channel is a linear blend: at 2250 between thresholds 2000 and 3000, red
                // values 200 and 0 give (200*750+0*250)/1000 = 150.
                resColor = new RgbColor((byte)(((this.Group.ColorFirst.Red * (temp2 - this.colorTemperature)) + (this.Group.ColorSecond.Red * (this.colorTemperature - temp1))) / (temp2 - temp1)),
                    (byte)(((this.Group.ColorFirst.Green * (temp2 - this.colorTemperature)) + (this.Group.ColorSecond.Green * (this.colorTemperature - temp1))) / (temp2 - temp1)),
                    (byte)(((this.Group.ColorFirst.Blue * (temp2 - this.colorTemperature)) + (this.Group.ColorSecond.Blue * (this.colorTemperature - temp1))) / (temp2 - temp1)));
            }
            else if (temp2 <= this.colorTemperature && this.colorTemperature < temp3)
            {
                resColor = new RgbColor((byte)(((this.Group.ColorSecond.Red * (temp3 - this.colorTemperature)) + (this.Group.ColorThird.Red * (this.colorTemperature - temp2))) / (temp3 - temp2)),
                    (byte)(((this.Group.ColorSecond.Green * (temp3 - this.colorTemperature)) + (this.Group.ColorThird.Green * (this.colorTemperature - temp2))) / (temp3 - temp2)),
                    (byte)(((this.Group.ColorSecond.Blue * (temp3 - this.colorTemperature)) + (this.Group.ColorThird.Blue * (this.colorTemperature - temp2))) / (temp3 - temp2)));
            }
            else if (this.colorTemperature >= temp3)
            {
                resColor = this.Group.ColorThird;
            }

            this.FillOnlyColor(resColor);
        }
    }
}
