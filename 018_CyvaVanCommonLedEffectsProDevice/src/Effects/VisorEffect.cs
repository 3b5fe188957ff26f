/*
 * Sweeps a lit band about four LEDs wide along the strip and back again. time1 is the band's head,
 * with one LED equal to 256 units, and time2 says whether the band moves forward (0) or back (1).
 * VisorGetColor shades the band from a fade-in, through a blend of the two colors, to a fade-out,
 * and the color order is swapped on the way back.
 */
namespace CyvaVan.Common.LedEffects.ProDevices.Effects
{
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.Led;

    internal sealed class VisorEffect : BaseEffect
    {
        private ushort time1;
        private ushort time2;
        private RgbColor currentColor = new RgbColor();
        private RgbColor nextColor = new RgbColor();

        public VisorEffect(LedStripGroup group, LedStripMode mode) : base(group, mode)
        {
        }

        protected override void Initialization()
        {
            base.Initialization();
            if (this.Group.ColorType == LedStripColorType.Random)
            {
                this.currentColor = GenerateRandomColor();
                this.nextColor = GenerateRandomColor();
            }
            else
            {
                this.currentColor = this.Group.ColorFirst;
                this.nextColor = this.Group.ColorSecond;
            }
        }

        protected override void GenerateNextFrame()
        {
            byte i;
            byte delta = 0;
            switch (this.Group.Speed)
            {
                case LedStripGroupSpeed.Fast:
                    delta = 192;
                    break;
                case LedStripGroupSpeed.Middle:
                    delta = 96;
                    break;
                case LedStripGroupSpeed.Slow:
                    delta = 64;
                    break;
            }

            for (i = 0; i < this.Length; i++)
            {
                // position is how far LED i starts behind the head, plus 1024. LEDs whose start is
                // up to four LEDs behind the head give 0 to 1023; the others give larger values,
                // directly or by wrapping in the ushort cast, and stay dark.
                var position = (ushort)((i << 8) - time1 + 1024);
                if (position < 1024)
                {
                    this.colorsArray[i] = time2 > 0 ? VisorGetColor(this.currentColor, this.nextColor, position) : VisorGetColor(this.nextColor, this.currentColor, position);
                }
                else
                {
                    this.colorsArray[i] = new RgbColor();
                }
            }

            if (time2 == 0)
            {
                this.time1 += delta;
                // Forward travel stops three LEDs past the last LED, so the band leaves the strip;
                // with Length 10 and the Slow step of 64, that limit is 3328, reached after 52
                // frames.
                if (this.time1 >= (this.Length << 8) + 0x300)
                {
                    this.time2 = 1;
                }
            }
            else
            {
                // The way back subtracts the same step, so time1 returns exactly to 0 if the speed
                // has not changed, which ends the round trip.
                this.time1 -= delta;
                if (this.time1 == 0)
                {
                    this.time2 = 0;
                    if (Group.ColorType == LedStripColorType.Random)
                    {
                        this.currentColor = GenerateRandomColor();
                        this.nextColor = GenerateRandomColor();
                    }
                }
            }
        }

        private RgbColor VisorGetColor(RgbColor color1, RgbColor color2, ushort pos)
        {
            // The positions 0 to 255 and 768 to 1023 are the ends of the band, and each is blended
            // with the default color. The middle 512 units are halved into a blend weight of 0 to
            // 256 between the two colors.
            if (pos <= 255)
            {
                return BlendColor(color1, new RgbColor(), pos);
            }
            if (pos >= 768)
            {
                return BlendColor(new RgbColor(), color2, (ushort)(pos - 768));
            }
            return BlendColor(color2, color1, (ushort)((pos - 255) >> 1));
        }
    }
}
