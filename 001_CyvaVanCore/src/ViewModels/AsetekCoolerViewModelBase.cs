/*
 * Shared base for cooler view models that keep their fan, pump, temperature and LED sensors in
 * fixed properties, not a collection. Subclasses must assign those properties in their
 * constructor. Incoming messages for this device are decoded from raw bytes in ProcessData.
 * Profile changes push the current fan, pump and LED settings back out as control packets.
 */
using System.Reactive.Linq;
using CyvaVan.Common.Shared.DataSerialization.AsetekCooler;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.Services;
using CyvaVan.Core.Services.Interfaces;
using CyvaVan.Core.ViewModels.Sensors;
using System;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DataSerialization.AsetekCooler;
using CyvaVan.Core.DeviceDefinitions;
using GalaSoft.MvvmLight;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Interfaces;
using CyvaVan.Core.ViewModels.Sensors.Fans;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using System.Reactive.Linq;
    

namespace CyvaVan.Core.ViewModels
{
    using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
    using CyvaVan.Common.Shared.DataSerialization;

    /// <summary>
    /// Filtering by IsThisDeviceData and the subscription in the constructor mean ProcessData only
    /// ever sees this instance's messages.
    /// </summary>
    public abstract class AsetekCoolerViewModelBase : DeviceViewModelBase, IContainsFirmwareVersion, IReactProfileChanging
    {
        /// <summary>
        /// The shared parser maps each message's path token to an AsetekCoolerSensorType.
        /// </summary>
        private AsetekCoolerPathTokenParser tokenParser = AsetekCoolerPathTokenParser.Instance;
        private DeviceCommunicationDataFactory communicationDataFactory;
        private string firmwareVersion;
        private IDisposable subscription;
        
        public AsetekCoolerViewModelBase(DeviceInstance instance, IAppCommonServices appCommonServices) : 
            base(instance, appCommonServices)
        {
            communicationDataFactory = new DeviceCommunicationDataFactory(instance, tokenParser);
            this.CommonServices = appCommonServices;

            // The subscription starts while the subclass constructor has not yet run, so the
            // sensor properties are still null at this point.
            subscription = CommonServices.DataService.Data.Where(IsThisDeviceData).Subscribe(ProcessData);

            DeviceName = DeviceNameRegistry.GetDeviceName(instance.DeviceTypeInfo);
            DeviceNameForSensorPrefix = DeviceName;
        }

        /// <summary>
        /// These wrap the protected sensor properties as ISensorViewModel for outside readers.
        /// </summary>
        public ISensorViewModel FanSensor { get { return Fan; } }
        public ISensorViewModel PumpSensor { get { return Pump; } }
        public ISensorViewModel TemperatureSensor { get { return Temperature; } }
        public ISensorViewModel LEDColorSensor { get { return Led; } }

        public string FirmwareVersion
        {
            get { return this.firmwareVersion; }
            // Private setter: only ProcessData updates the version.
            private set { this.Set(ref this.firmwareVersion, value); }
        }

        protected IAppCommonServices CommonServices { get; set; }

        protected AsetekFanSensorViewModel Fan { get; set; }
        protected AsetekPumpSensorViewModel Pump { get; set; }
        protected TemperatureSensorViewModel Temperature { get; set; }
        protected AsetekLedColorSensorViewModel Led { get; set; }

        public override void ProcessData(DeviceCommunicationData communicationData)
        {
            AsetekCoolerSensorType type = tokenParser.GetEnumValue<AsetekCoolerSensorType>(communicationData.DevicePathToken);
            switch (type)
            {
                case AsetekCoolerSensorType.DeviceName:
                    break;

                case AsetekCoolerSensorType.Temperature:
                    // Reads four bytes at offset 0 in the machine's byte order; on little-endian,
                    // bytes 00 00 C8 41 give 25.0.
                    float t = BitConverter.ToSingle(communicationData.Data, 0);
                    Temperature.Value = t;
                    break;
                    
                case AsetekCoolerSensorType.FanRpm:
                    // Two bytes at offset 0; on little-endian, E8 03 gives 1000 rpm. The pump uses
                    // the same layout.
                    ushort f = BitConverter.ToUInt16(communicationData.Data, 0);
                    Fan.Value = f;
                    break;
                    
                case AsetekCoolerSensorType.PumpRpm:
                    ushort p = BitConverter.ToUInt16(communicationData.Data, 0);
                    Pump.Value = p;
                    break;
                    
                case AsetekCoolerSensorType.FirmwareVersion:
                    // Unlike the Pro cooler, the version arrives as encoded text, not as separate
                    // numbers.
                    FirmwareVersion = ByteDataDeserializer.ConvertStringFromBytes(communicationData.Data);
                    break;
                    
                case AsetekCoolerSensorType.LedColor:
                    UpdateLedColor(communicationData);
                    break;

                default:
                    // Types not listed here throw inside the data subscription.
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Sends three packets in the order fan, pump, LED, each built from that sensor's current
        /// settings.
        /// </summary>
        public void OnProfileChange(string s)
        {
            UpdateFanState();
            UpdatePumpState();
            UpdateLedState();
        }

        internal void UpdateFanState(object arg = null)
        {
            var fanData = AsetekCommunicationDataHelper.CreateFanCommunicationDataFromSettings(Fan.CurrentFanSettings);
            CommonServices.DataService.SendControlData(fanData);
        }

        internal void UpdatePumpState(object arg = null)
        {
            var pumpData = AsetekCommunicationDataHelper.CreatePumpCommunicationDataFromSettings(Pump.CurrentFanSettings);
            CommonServices.DataService.SendControlData(pumpData);
        }

        internal void UpdateLedState(object arg = null)
        {
            var ledData = AsetekCommunicationDataHelper.CreateLedCommunicationDataFromSettings(Led.CurrentLedSettings);
            CommonServices.DataService.SendControlData(ledData);
            
            // Called after the packet is sent, so the LED sensor refreshes once the new settings
            // have gone out.
            Led.UpdateValue();
        }
        
        internal void UpdateLedColor(DeviceCommunicationData data)
        {
            // RgbColor is built straight from the message's data bytes.
            Led.Value = new RgbColor(data.Data);
        }
    }
}
