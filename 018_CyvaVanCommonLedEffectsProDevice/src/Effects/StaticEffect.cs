/*
 * Shows one fixed color: Initialization fills every LED with the group's first color once, and
 * GenerateNextFrame leaves the frame unchanged.
 */
namespace CyvaVan.Common.LedEffects.ProDevices.Effects
{
    using CyvaVan.Common.Shared.Settings.Led;

    internal sealed class StaticEffect : BaseEffect
    {
        public StaticEffect(LedStripGroup group, LedStripMode mode) : base(group, mode)
        {
        }

        protected override void Initialization()
        {
            this.FillOnlyColor(this.Group.ColorFirst);
        }

        protected override void GenerateNextFrame()
        {
        }
    }
}
