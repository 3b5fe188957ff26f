using System.Collections.Generic;

using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;

using CyvaVan.DeviceCache.Items.Devices.Interfaces;
using CyvaVan.DeviceCache.Items.Sensors;
using CyvaVan.DeviceCache.Items.Settings;


namespace CyvaVan.DeviceCache.Items.Devices
{
    public class CueNotificationTrigger : BaseDevice, IFakeDevice
    {
        public CueNotificationTrigger(string id, ICommunicationProvider communicationProvider)
            : base(id, communicationProvider)
        {
            
        }

        #region Communication methods

        public override void ProcessData(DeviceCommunicationData[] data)
        {
            GlobalLocator.NotificationService.SendNotification();
            return;
        }

        /// <summary>
        /// Both settings lookups return null and both settings processors yield nothing, so
        /// settings changes produce no outgoing packets for this device.
        /// </summary>
        protected override System.Type InternalGetDeviceSettings()
        {
            return null;
        }

        protected override System.Type InternalGetSensorSettings(SensorType type)
        {
            return null;
        }

        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForDevice(BaseSettings settingPair)
        {
            yield break;
        }

        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForSensor(SensorSettingPair settingPair)
        {
            yield break;
        }

        /// <summary>
        /// External temperature is the one outgoing path kept, handed straight to the base helper
        /// unchanged.
        /// </summary>
        internal protected override DeviceCommunicationData ProcessExternalTemperatureForSensor(BaseSensor sensor, ITemperatureBasedSettings settings)
        {
            return GetExternalTemperatureCommunicationData(sensor, settings);
        }

        #endregion
    }
}
