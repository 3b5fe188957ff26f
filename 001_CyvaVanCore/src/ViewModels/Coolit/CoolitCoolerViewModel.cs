/*
 * Shows one Coolit cooler. The constructor subscribes to this device's messages, takes an initial
 * name from the registry and the model from the USB product id, and adds an LED sensor on Port1.
 * It also registers that sensor with the mediator helper. ProcessData routes each incoming message
 * by the sensor type parsed from its path token. LED colours update the matching LED sensor, rpm
 * and temperature messages go to the sensor collection, and name and firmware messages set text
 * properties. On a profile change, the current settings of each fan, pump and LED sensor are sent
 * back to the device.
 */
using System;
using System.ComponentModel;
using System.Linq;
using CyvaVan.Core.ViewModels.Sensors.Fans;
using CyvaVan.Module.HidDevices.Coolit;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.Coolit;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Coolit;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Core.DeviceDefinitions;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using CyvaVan.Core.ViewModels.Sensors.Mediators;
using System.Reactive.Linq;

namespace CyvaVan.Core.ViewModels.Coolit
{
    public class CoolitCoolerViewModel : DeviceWithCollectionViewModelBase, IContainsFirmwareVersion, IReactProfileChanging
    {
        public CoolitCoolerViewModel(DeviceInstance instance, IAppCommonServices appCommonServices, SensorViewModelFactory factory)
            : base(instance, appCommonServices, factory)
        {

            communicationDataFactory = new DeviceCommunicationDataFactory(instance, tokenParser);
            commonServices = appCommonServices;
            // The subscription is kept in a field; only messages accepted by IsThisDeviceData
            // reach ProcessData.
            subscription = commonServices.DataService.Data.Where(IsThisDeviceData).Subscribe(ProcessData);
            DeviceName = DeviceNameRegistry.GetDeviceName(instance.DeviceTypeInfo);
            // The sensor prefix takes the registry name at construction time; a later DeviceName
            // message does not change it.
            DeviceNameForSensorPrefix = DeviceName;
            Model = CoolitUtils.GetModelFromPid(instance.DeviceTypeInfo.Pid);

            // The single "Main" view admits every ISensorViewModel, so Sensors lists all sensors
            // in the collection.
            SensorsCollection.AddView(MainKey, o => o is ISensorViewModel);

            // This is the only sensor the constructor creates, and it sits on Port1.
            var sensor = factory.CreateCoolitSensorViewModel(this, new CoolitSensorID(CoolitSensorType.Led, CoolitSensorAddress.Port1));
            SensorsCollection.Add(sensor);
            CoolitMediatorHelper.RegisterSensor(sensor);
        }

        public ICollectionView Sensors
        {
            get { return SensorsCollection.GetView(MainKey); }
        }

        public string FirmwareVersion
        {
            get { return firmwareVersion; }
            private set { Set(ref firmwareVersion, value); }
        }

        public CoolitModel Model
        {
            get { return model; }
            set { Set(ref model, value, "Model"); }
        }

        public void OnProfileChange(string s)
        {
            // Sensors of any other type are skipped; each matching type is sent by its own update
            // method.
            foreach (var item in Sensors)
            {
                if (item is CoolitFanSensorViewModel)
                {
                    UpdateFanState((CoolitFanSensorViewModel)item);
                }
                else if (item is CoolitPumpSensorViewModel)
                {
                    UpdatePumpState((CoolitPumpSensorViewModel)item);
                }
                else if(item is CoolitLedColorSensorViewModel)
                {
                    UpdateLedState((CoolitLedColorSensorViewModel)item);
                }
            }
        }

        /// <summary>
        /// Any sensor type not listed is ignored.
        /// </summary>
        public override void ProcessData(DeviceCommunicationData data)
        {
            var sensorType = tokenParser.GetEnumValue<CoolitSensorType>(data.DevicePathToken);

            switch (sensorType)
            {
                case CoolitSensorType.LedColor:
                    UpdateLedColor(data);
                    break;
                case CoolitSensorType.PumpRpm:
                case CoolitSensorType.Temperature:
                case CoolitSensorType.FanRpm:
                    // These three types are handed to the sensor collection, which routes them to
                    // the matching sensor.
                    SensorsCollection.ProcessData(data);
                    break;
                case CoolitSensorType.DeviceName:

                // Replaces the name taken from the registry with the name the device reports.
                DeviceName = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
               break;

                case CoolitSensorType.FirmwareVersion:
                    FirmwareVersion = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
                    break;

                // Messages of type Led need no handling here.
                case CoolitSensorType.Led:
                    break;

                default:
                    break;
            }
        }

        internal void UpdateLedState(CoolitLedColorSensorViewModel led)
        {
            // The port is fixed to Port1, matching the one LED sensor the constructor creates.
            var ledData = CoolitCommunicationDataHelper.CreateLedCommunicationDataFromSettings(CoolitSensorAddress.Port1, led.CurrentSettings);
            commonServices.DataService.SendControlData(ledData);
            // Called after the control data is sent, so the sensor's value is refreshed from the
            // settings that were just applied.
            led.UpdateValue();
        }

        internal void UpdateFanState(CoolitFanSensorViewModel fan)
        {
            var fanData = CoolitCommunicationDataHelper.CreateFanCommunicationDataFromSettings(fan.SensorId.PortIndex, fan.CurrentFanSettings);
            commonServices.DataService.SendControlData(fanData);
        }

        internal void UpdatePumpState(CoolitPumpSensorViewModel pump)
        {
            // Pump settings are sent through the same fan packet builder, using the pump's port
            // and its CurrentFanSettings.
            var fanData = CoolitCommunicationDataHelper.CreateFanCommunicationDataFromSettings(pump.SensorId.PortIndex, pump.CurrentFanSettings);
            commonServices.DataService.SendControlData(fanData);
        }

        private void UpdateLedColor(DeviceCommunicationData data)
        {
            // The same path token is parsed a second time, now as a port address, to select the
            // channel.
            var channel = tokenParser.GetEnumValue<CoolitSensorAddress>(data.DevicePathToken);
            // If no LED sensor sits on that port, led is null and the colour is dropped.
            var led = Sensors.OfType<CoolitLedColorSensorViewModel>().Where(sensor => sensor.SensorId.PortIndex == channel).FirstOrDefault();

            if (led != null)
            {
                // The colour is built straight from the message's raw bytes.
                led.Value = new RgbColor(data.Data);
            }
        }

        #region Data members

        private const string MainKey = "Main";
        private IDisposable subscription;
        private IAppCommonServices commonServices;
        private DeviceCommunicationDataFactory communicationDataFactory;
        private readonly CoolitPathTokenParser tokenParser = CoolitPathTokenParser.Instance;
        private string firmwareVersion;
        private CoolitModel model;
        #endregion
    }
}
