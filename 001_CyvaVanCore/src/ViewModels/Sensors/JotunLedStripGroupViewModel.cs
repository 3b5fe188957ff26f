/*
 * An LED strip group on the Jotun front, where dialog index 0 is the logo and any other index an
 * IO group. Names come from the front naming rule with a one-based position, and direct-color
 * parsing takes one color then skips ahead by a group-specific stride.
 */
namespace CyvaVan.Core.ViewModels.Sensors
{
    using System.Collections.Generic;

    using Common.Shared.Settings;
    using Common.Shared.Settings.Led;

    using CyvaVan.Core.Services;
    using CyvaVan.Core.Utils;

    public class JotunLedStripGroupViewModel : LedStripGroupViewModel
    {
        public JotunLedStripGroupViewModel(DeviceViewModelBase parentDevice, LedStripSensorViewModelBase parentViewModel, string sensorName, IAppCommonServices appServices, int index)
            : base(parentDevice, parentViewModel, sensorName, appServices, index)
        {
            this.SetName();
        }

        public JotunLedStripGroupViewModel(
            DeviceViewModelBase parentDevice, LedStripSensorViewModelBase parentViewModel, string identifier, string sensorName, IAppCommonServices appServices, int index = -1)
            : base(parentDevice, parentViewModel, identifier, sensorName, appServices, index)
        {
            this.SetName();
        }

        public override LedStripGroupType GroupType
        {
            get
            {
                // Dialog index 0 maps to the logo; every other value is treated as IO.
                return DialogIndex == 0 ? LedStripGroupType.LogoLed : LedStripGroupType.IoLed;
            }
        }

        public override string GetActualName()
        {
            if (this.OriginalSensorName == Common.Shared.Settings.Led.LedStripNamingRule.GetName("Front", 1))
            {
                return "Logo";
            }

            if (this.OriginalSensorName == Common.Shared.Settings.Led.LedStripNamingRule.GetName("Front", 2))
            {
                return "Front IO";
            }

            return base.GetActualName();
        }

        protected override string GetOriginalSensorName()
        {
            // One-based: dialog index 0 yields GetName("Front", 1), which GetActualName shows as
            // "Logo".
            return Common.Shared.Settings.Led.LedStripNamingRule.GetName("Front", this.DialogIndex + 1);
        }

        public override bool CanCopyToSensor(ISensorViewModel device)
        {
            var viewModels = device as JotunLedStripGroupViewModel; 
            // Needs the target to be another JotunLedStripGroupViewModel and also protocol
            // compatible.
            return viewModels != null && IsProtocolCompatible(this, viewModels);
        }

        internal override int ParseDirectColors(RgbColor[] data, int index)
        {
            var settings = new List<RgbColor>();

            if (this.GroupType == LedStripGroupType.LogoLed || this.GroupType == LedStripGroupType.IoLed)
            {
                if (index < data.Length)
                {
                    settings.Add(data[index]);
                    // Only the group's first color is kept, but the index skips the whole block, 4
                    // entries for the logo and 18 for IO; a logo read at 0 returns 4.
                    index += this.GroupType == LedStripGroupType.LogoLed ? 4 : 18;
                }
            }

            // Past the end of data, DirectColors becomes an empty list and index comes back
            // unchanged.
            this.DirectColors = settings;

            return index;
        }
    }
}
