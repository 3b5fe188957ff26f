/*
 * Shows a power supply's fan speed and 12V current, fed from the shared device data stream. The
 * constructor creates the two sensor view models and then subscribes to `DataService.Data`,
 * filtered by `IsThisDeviceData`, so `ProcessData` sees only this device's messages. `ProcessData`
 * takes the sensor kind from the message's path token and writes the payload into the matching
 * sensor. Every other kind is ignored. The firmware version is always the localized not-applicable
 * label.
 */
namespace CyvaVan.Core.ViewModels.IxsavoPSU
{
    using System;
    using System.Reactive.Linq;
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.Ixsavo;
    using CyvaVan.Common.Shared.DataSerialization.Ixsavo;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Core.Services;
    using CyvaVan.Core.ViewModels.Sensors;
    using CyvaVan.Core.ViewModels.Sensors.Factories;
    using CyvaVan.Core.ViewModels.Sensors.Fans;

    /// <summary>
    /// Minimal view model for a Ixsavo power supply that shows only fan speed and 12V current.
    /// </summary>
    public class IxsavoPsuViewModel : DeviceViewModelBase, IContainsFirmwareVersion
    {
        private readonly DeviceCommunicationDataFactory factory;
        private IAppCommonServices commonServices;
        private IDisposable subscription;

        /// <summary>
        /// The parser instance is shared with the factory built in the constructor, so both resolve
        /// path tokens the same way.
        /// </summary>
        private IxsavoPsuPathTokenParser tokenParser = IxsavoPsuPathTokenParser.Instance;

        private FanSpeedSensorViewModel fan;

        private CurrentSensorViewModel current;

        public IxsavoPsuViewModel(
            DeviceInstance instance,
            IAppCommonServices services,
            SensorViewModelFactory sensorFactory)
            : base(instance, services)
        {
            this.commonServices = services;
            this.DeviceNameForSensorPrefix = this.DeviceName;
            this.factory = new DeviceCommunicationDataFactory(instance, this.tokenParser);
            this.fan = new FanSpeedSensorViewModel(this, "Fan", services, true, -1);
            this.current = new CurrentSensorViewModel(this, services, "12V", true, -1);

            // Kept in a field so the subscription can be released later; `ProcessData` runs once
            // for each matching message.
            this.subscription = this.commonServices.DataService.Data.Where(this.IsThisDeviceData).Subscribe(this.ProcessData);
        }

        public FloatValueSensorViewModelBase Fan => this.fan;

        public FloatValueSensorViewModelBase Current => this.current;

        public string FirmwareVersion => this.StringProvider.GetString("Firmware.NotApplicableLabel");

        public override void ProcessData(DeviceCommunicationData data)
        {
            // The path token alone decides the target sensor; the payload is not inspected to
            // choose it.
            IxsavoPsuSensorType sensorType = this.tokenParser.GetEnumValue<IxsavoPsuSensorType>(data.DevicePathToken);

            switch (sensorType)
            {
                case IxsavoPsuSensorType.FanRpm:
                    // Reads eight bytes from offset 0 in machine byte order. A payload shorter
                    // than eight bytes makes `BitConverter` throw.
                    this.fan.Value = BitConverter.ToDouble(data.Data, 0);
                    break;
                case IxsavoPsuSensorType.Current:
                    this.current.Value = BitConverter.ToDouble(data.Data, 0);
                    break;
                default:
                    break;
            }
        }
    }
}
