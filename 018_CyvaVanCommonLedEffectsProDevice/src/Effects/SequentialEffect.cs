/*
 * Fills the strip LED by LED with a color, sweeping from one end to the other over a background
 * color, and then starts again. Each frame, GenerateNextFrame paints every LED from a shared time
 * counter, where one LED equals 256 units. It then advances that counter by a speed step that the
 * constructor fixes. In Random color mode, the color of each finished sweep becomes the background
 * of the next sweep.
 */
namespace CyvaVan.Common.LedEffects.ProDevices.Effects
{
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.Led;

    internal sealed class SequentialEffect : BaseEffect
    {
        private int time;
        private RgbColor currentColor = new RgbColor();
        private RgbColor backgroundColor = new RgbColor();
        private readonly int deltaSlow;
        private readonly int deltaMiddle;
        private readonly int deltaFast;

        public SequentialEffect(LedStripGroup group, LedStripMode mode) : base(group, mode)
        {
            // mult comes from base.GetLength, not from the override below, so it leaves out the
            // part count; other modes use 12. With mult 12 the slow step is 120, so each LED takes
            // about two frames.
            var mult = (mode == LedStripMode.PerLedGroup || mode == LedStripMode.PerLedDevice) ? base.GetLength(group, mode) : 12;
            this.deltaSlow = 10 * mult;
            this.deltaMiddle = 20 * mult;
            this.deltaFast = 40 * mult;
        }

        protected override int GetLength(LedStripGroup group, LedStripMode mode)
        {
            return LedStripModeHelper.GetLedPartCount(mode) * base.GetLength(group, mode);
        }

        protected override void Initialization()
        {
            base.Initialization();
            this.currentColor = this.Group.ColorType == LedStripColorType.Static ? this.Group.ColorFirst : GenerateRandomColor();
            this.backgroundColor = new RgbColor();
        }

        protected override void GenerateNextFrame()
        {
            for (ushort i = 0; i < this.Length; i++)
            {
                var currTime = (ushort)(i << 8);
                // The Backward direction mirrors the index, so the sweep starts at the far end.
                var index = this.Group.Direction == LedStripGroupDirection.Forward ? i : this.Length - i - 1;
                // LED i owns the time window from i*256 to i*256+255. Before that window it shows
                // the background, after it the sweep color, and inside it a blend weighted by how
                // far time has entered; for example, time 300 gives LED 1 a weight of 44.
                if (currTime >= this.time)
                {
                    this.colorsArray[index] = this.backgroundColor;
                }
                else if (currTime + 255 <= this.time)
                {
                    this.colorsArray[index] = this.currentColor;
                }
                else
                {
                    this.colorsArray[index] = BlendColor(this.currentColor, this.backgroundColor, (ushort)(this.time - currTime));
                }
            }

            switch (this.Group.Speed)
            {
                case LedStripGroupSpeed.Fast:
                    this.time += this.deltaFast;
                    break;
                case LedStripGroupSpeed.Middle:
                    this.time += this.deltaMiddle;
                    break;
                case LedStripGroupSpeed.Slow:
                    this.time += this.deltaSlow;
                    break;
            }

            // Once time passes the window of the last LED, the sweep restarts. In Static mode the
            // background stays the default color set by Initialization.
            if (this.time > Length << 8)
            {
                this.time = 0;
                if (this.Group.ColorType == LedStripColorType.Random)
                {
                    this.backgroundColor = this.currentColor;
                    this.currentColor = GenerateRandomColor();
                }
            }
        }
    }
}
