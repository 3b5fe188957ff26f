/*
 * View model for the multi-rail OCP page of a whole power supply unit. It restores the stored OCP
 * flag to the device and then forwards each throttled change of the base class's OCP flag to the
 * device, saving after each one.
 */
namespace CyvaVan.Core.ViewModels.PSU.OCPPages
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Reactive.Linq;

    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.PowerSupplyUnit;
    using CyvaVan.Common.Shared.Utils;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Core.Services;
    using CyvaVan.Common.Shared.DataSerialization.PowerSupplyUnit;

    public class PowerSupplyUnitOCPPageViewModel : PSUOCPPageViewModelBase<PowerSupplyUnitViewModel>
    {
        public PowerSupplyUnitOCPPageViewModel(PowerSupplyUnitViewModel device, IAppCommonServices services)
            : base(device, "PSUExpandedTileTitle.MultiRailMode", services)
        {
            // Restoring happens before the subscription exists; the restored flag reaches the
            // device through DoRestoreStateDeviceSpecific instead.
            this.RestoreState();
            this.OCPEnabledObservable.Throttle(ThrottleTimeSpan).Subscribe(this.OnSetOCPEnabled);
        }

        protected override void DoRestoreStateDeviceSpecific(PSUOCPSettings settings)
        {
            this.Device.SetOCPEnabled(settings.EnableOCP);
        }

        private void OnSetOCPEnabled(bool value)
        {
            // Both enabling and disabling are sent to the device.
            this.Device.SetOCPEnabled(value);
            this.SaveState();
        }
    }
}
