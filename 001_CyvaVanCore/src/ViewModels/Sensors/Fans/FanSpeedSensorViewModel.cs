/*
 * Shows a fan speed in rpm and adds per-sensor notification options plus an alert flag for the
 * tile. The notification options are reloaded when dialog data is reset and written back when it
 * is saved, in each case after the base class handles its own data.
 */
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.Services;
using CyvaVan.Core.Utils;

namespace CyvaVan.Core.ViewModels.Sensors.Fans
{
    public class FanSpeedSensorViewModel : FloatValueSensorViewModelBase, IHasNotificationOptions, IAlertStateTile
    {
        private bool isInAlertState;

        public FanSpeedSensorViewModel(DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices, bool registerPool, int orderNumber = -1)
            : base(parent, "MeasurementUnit.rpm", sensorName, appCommonServices, orderNumber)
        {
            this.NotificationOptions = new NotificationOptionsViewModel(this, appCommonServices);
            // Registration in the sensor pool is up to the caller; when registerPool is false, the
            // constructor does not add this sensor.
            if (registerPool)
            {
                RegisterInPool();
            }
        }

        public override string TypeLabel => AppServices.StringProvider.GetString("SensorLabel.Fan");

        public bool IsInAlertState
        {
            get => this.isInAlertState;
            set => this.Set(ref this.isInAlertState, value);
        }

        public NotificationOptionsViewModel NotificationOptions { get; private set; }

        protected override void InternalResetDialogData()
        {
            base.InternalResetDialogData();
            // The options are restored after the base reset so they reflect the stored settings.
            this.NotificationOptions.RestoreFromSettings();
        }

        protected override void InternalSaveDialogData()
        {
            base.InternalSaveDialogData();
            this.NotificationOptions.SaveToSettings();
        }
    }
}
