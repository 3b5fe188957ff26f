/*
 * Models one of the two fixed front LED groups of a Crystal strip sensor. A DialogIndex of 0 makes
 * it the IO group and any other value makes it the logo group. The group type then decides its
 * display name, its default original sensor name ("Front" with DialogIndex + 1), and how many
 * slots it uses when the owning sensor walks a direct-color buffer.
 */
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Core.Services;
using GalaSoft.MvvmLight;
using System.Collections.Generic;

namespace CyvaVan.Core.ViewModels.Sensors
{
    public class CrystalLedStripGroupViewModel : LedStripGroupViewModel
    {
        public CrystalLedStripGroupViewModel(
            DeviceViewModelBase parentDevice,
            LedStripSensorViewModelBase parentViewModel,
            string sensorName,
            IAppCommonServices appServices,
            int index)
            : base(parentDevice, parentViewModel, sensorName, appServices, index)
        {
            this.SetName();
        }

        public CrystalLedStripGroupViewModel(
            DeviceViewModelBase parentDevice,
            LedStripSensorViewModelBase parentViewModel,
            string identifier,
            string sensorName,
            IAppCommonServices appServices,
            int index = -1)
            : base(parentDevice, parentViewModel, identifier, sensorName, appServices, index)
        {
            this.SetName();
        }

        /// <summary>
        /// Any DialogIndex other than 0 yields the logo type, not only 1.
        /// </summary>
        public override LedStripGroupType GroupType => DialogIndex == 0 ? LedStripGroupType.CrystalIoLed : LedStripGroupType.CrystalLogoLed;

        public override string GetActualName()
        {
            // The two front names map to fixed labels, and any other name falls through to the
            // base naming.
            if (this.OriginalSensorName == LedStripNamingRule.GetName("Front", 1)) 
            {
                return "Shroud";
            }
            else if (this.OriginalSensorName == LedStripNamingRule.GetName("Front", 2))
            {
                return "Logo";
            }
            return base.GetActualName();
        }

        protected override string GetOriginalSensorName()
        {
            return LedStripNamingRule.GetName("Front", this.DialogIndex + 1);
        }

        /// <summary>
        /// Copying is allowed only onto another Crystal group, and then only if the protocols are
        /// compatible. Any other sensor kind, or null, gives false.
        /// </summary>
        public override bool CanCopyToSensor(ISensorViewModel device)
        {
            var destination = device as CrystalLedStripGroupViewModel;
            return destination != null && IsProtocolCompatible(this, destination);
        }

        /// <summary>
        /// Reads one color at index and returns where the next group starts: the IO group advances
        /// 5 slots and the logo group advances 1. For example, with IO first at 0, IO takes data[0]
        /// and returns 5, then logo takes data[5] and returns 6. If index is past the end,
        /// DirectColors becomes an empty list and index comes back unchanged.
        /// </summary>
        internal override int ParseDirectColors(RgbColor[] data, int index)
        {
            var listDirectColors = new List<RgbColor>();
            if (this.GroupType == LedStripGroupType.CrystalIoLed || this.GroupType == LedStripGroupType.CrystalLogoLed)
            {
                if (index < data.Length)
                {
                    listDirectColors.Add(data[index]);
                    // Ajusting the index according to the mode
                    index += GroupType == LedStripGroupType.CrystalLogoLed ? 1 : 5;
                }
            }
            DirectColors = listDirectColors;
            return index;
        }
    }
}
