/*
 * Flashes the whole strip on and off and changes color after each flash. time counts frames within
 * one on-off cycle, and delta, chosen by speed, is the length of each half.
 */
namespace CyvaVan.Common.LedEffects.ProDevices.Effects
{
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.Led;

    internal sealed class StrobingEffect : BaseEffect
    {
        private ushort time;
        private RgbColor currentColor = new RgbColor();

        public StrobingEffect(LedStripGroup group, LedStripMode mode) : base(group, mode)
        {
        }

        protected override void Initialization()
        {
            base.Initialization();
            this.currentColor = this.Group.ColorType == LedStripColorType.Static ? this.Group.ColorFirst : GenerateRandomColor();
        }

        protected override void GenerateNextFrame()
        {
            byte delta = 0;
            var resColor = new RgbColor();
            switch (this.Group.Speed)
            {
                case LedStripGroupSpeed.Fast:
                    delta = 12;
                    break;
                case LedStripGroupSpeed.Middle:
                    delta = 24;
                    break;
                case LedStripGroupSpeed.Slow:
                    delta = 39;
                    break;
            }
            if (this.Length == 1)
            {
                // A single LED gets a third of the frames per half; for example, Middle's 24
                // becomes 8.
                delta /= 3;
            }
            // Frames with time below delta show the color, and the others show the default color
            // left in resColor. At 2*delta the reset frame is also dark and time restarts at 1, so
            // with delta 12 later cycles show the color for 11 frames and stay dark for 13.
            if (this.time < delta)
            {
                resColor = this.currentColor;
            }
            else if (this.time >= (delta << 1))
            {
                this.time = 0;
                if (this.Group.ColorType == LedStripColorType.Static)
                {
                    // Static mode alternates between the first and second colors; if currentColor
                    // matches neither, it switches to the first.
                    this.currentColor = this.currentColor.Equals(this.Group.ColorFirst) ? this.Group.ColorSecond : this.Group.ColorFirst;
                }
                else
                {
                    this.currentColor = GenerateRandomColor();
                }
            }
            this.time++;
            this.FillOnlyColor(resColor);
        }
    }
}
