namespace CyvaVan.Common.LedEffects.ProDevices.Effects
{
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.Led;

    /// <summary>
    /// A rainbow that runs along the LEDs: each LED is a step further round the colour wheel, and
    /// the whole wheel turns a step each frame. Airflow groups always have the same LED count.
    /// </summary>
    internal sealed class RainbowWaveSequentialEffect : BaseEffect
    {
        internal const int AirflowFixedLedCount = LedStripModeHelper.DefaultAirflowLedCount * LedStripModeHelper.DefaultAirflowPartCount;

        private const int WheelSize = 768;
        private int time;

        public RainbowWaveSequentialEffect(LedStripGroup group, LedStripMode mode) : base(group, mode)
        {
        }

        protected override int GetLength(LedStripGroup group, LedStripMode mode)
        {
            return group.Mode == LedStripGroupMode.Airflow ? AirflowFixedLedCount : base.GetLength(group, mode);
        }

        protected override void GenerateNextFrame()
        {
            var ledStep = this.Length > 0 ? WheelSize / this.Length : 0;
            for (var i = 0; i < this.Length; i++)
            {
                var index = this.Group.Direction == LedStripGroupDirection.Forward ? i : this.Length - i - 1;
                this.colorsArray[index] = WheelColor((this.time + i * ledStep) % WheelSize);
            }
            switch (this.Group.Speed)
            {
                case LedStripGroupSpeed.Fast:
                    this.time += 24;
                    break;
                case LedStripGroupSpeed.Middle:
                    this.time += 12;
                    break;
                case LedStripGroupSpeed.Slow:
                    this.time += 6;
                    break;
            }
            this.time %= WheelSize;
        }

        /// <summary>
        /// Red to green, green to blue, blue to red, 256 steps each.
        /// </summary>
        private static RgbColor WheelColor(int position)
        {
            var step = (byte)(position & 0xFF);
            switch (position >> 8)
            {
                case 0:
                    return new RgbColor((byte)(255 - step), step, 0);
                case 1:
                    return new RgbColor(0, (byte)(255 - step), step);
                default:
                    return new RgbColor(step, 0, (byte)(255 - step));
            }
        }
    }
}
