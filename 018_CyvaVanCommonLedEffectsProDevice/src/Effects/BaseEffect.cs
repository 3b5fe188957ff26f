namespace CyvaVan.Common.LedEffects.ProDevices.Effects
{
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.Led;

    /// <summary>
    /// A software LED effect of one group: each call of NextFrame advances the effect by one frame
    /// and gives the colour of every LED of the group.
    /// </summary>
    public abstract class BaseEffect
    {
        protected RgbColor[] colorsArray;
        private bool initialized;

        protected BaseEffect(LedStripGroup group, LedStripMode mode)
        {
            this.Group = group;
            this.Length = this.GetLength(group, mode);
            this.colorsArray = new RgbColor[this.Length];
        }

        internal LedStripGroup Group { get; private set; }

        protected int Length { get; private set; }

        public RgbColor[] NextFrame()
        {
            // Initialization runs on the first frame, after the subclass constructor has ended.
            if (!this.initialized)
            {
                this.Initialization();
                this.initialized = true;
            }
            this.GenerateNextFrame();
            return (RgbColor[])this.colorsArray.Clone();
        }

        protected virtual int GetLength(LedStripGroup group, LedStripMode mode)
        {
            return group.Length;
        }

        protected virtual void Initialization()
        {
            this.FillOnlyColor(new RgbColor());
        }

        protected abstract void GenerateNextFrame();

        protected void FillOnlyColor(RgbColor color)
        {
            for (var i = 0; i < this.colorsArray.Length; i++)
            {
                this.colorsArray[i] = color;
            }
        }

        protected static RgbColor GenerateRandomColor()
        {
            return RgbColorRandomizer.Next();
        }

        /// <summary>
        /// Mixes two colours: a weight of 0 gives the second colour, 255 the first.
        /// </summary>
        protected static RgbColor BlendColor(RgbColor first, RgbColor second, ushort weight)
        {
            var w = weight > 255 ? 255 : weight;
            return new RgbColor(
                (byte)((first.Red * w + second.Red * (255 - w)) / 255),
                (byte)((first.Green * w + second.Green * (255 - w)) / 255),
                (byte)((first.Blue * w + second.Blue * (255 - w)) / 255));
        }
    }
}
