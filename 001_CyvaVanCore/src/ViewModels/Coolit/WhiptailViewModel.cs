/*
 * Presents one Coolit-family device as fan, temperature and LED sensors and keeps them in step
 * with the device in both directions. The constructor subscribes to the shared data stream,
 * filtered to this device, and routes each message into ProcessData. ProcessData decodes the path
 * token and either updates an LED color, stores the firmware string, or hands the message to the
 * sensor collection. Fans, Temps and Leds are filtered views over that one collection, chosen by
 * sensor runtime type. On a profile change, every fan's and LED's current settings are sent back
 * through the data service.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using CyvaVan.Common.DevicesDefinitions.Coolit;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Coolit;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.Services;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using CyvaVan.Core.ViewModels.Sensors.Fans;
using CyvaVan.Core.ViewModels.Sensors.Mediators;

namespace CyvaVan.Core.ViewModels.Coolit
{
    public class WhiptailViewModel : DeviceWithCollectionViewModelBase, IContainsFirmwareVersion, IReactProfileChanging
    {
        private const string FansKey = "Fans";
        private const string TempsKey = "Temps";
        private const string LedsKey = "Leds";
        private readonly CoolitPathTokenParser tokenParser = CoolitPathTokenParser.Instance;
        private readonly IAppCommonServices commonServices;
        private string firmwareVersion;

        public WhiptailViewModel(DeviceInstance instance, IAppCommonServices appCommonServices, SensorViewModelFactory factory)
            : base(instance, appCommonServices, factory)
        {
            this.commonServices = appCommonServices;
            this.Title = "WhiptailView.Title";
            this.DeviceNameForSensorPrefix = "CM";
            // The filter is evaluated per message, so only data for which IsThisDeviceData returns
            // true reaches ProcessData.
            this.commonServices.DataService.Data
                .Where(this.IsThisDeviceData)
                .Subscribe(this.ProcessData);

            // A sensor shows up in a view only if its runtime type matches the predicate, so a
            // sensor of another class can sit in the collection yet appear in none of the three
            // views.
            this.SensorsCollection.AddView(FansKey, o => o is WhiptailFanSensorViewModel);
            this.SensorsCollection.AddView(TempsKey, o => o is CoolitTempOrCurrentSensorViewModel);
            this.SensorsCollection.AddView(LedsKey, o => o is CoolitLedColorSensorViewModel);

            // The water temperature sensor at Port0 exists from construction rather than being
            // created from incoming data, and it is registered with CoolitMediatorHelper only
            // after it has been added to the collection.
            var waterTempSensor = factory.CreateCoolitSensorViewModel(
                this,
                new CoolitSensorID(CoolitSensorType.Temperature, CoolitSensorAddress.Port0));
            this.SensorsCollection.Add(waterTempSensor);

            CoolitMediatorHelper.RegisterSensor(waterTempSensor);
        }

        public string FirmwareVersion
        {
            get { return this.firmwareVersion; }
            private set { this.Set(ref this.firmwareVersion, value); }
        }

        public ICollectionView Fans
        {
            get { return this.SensorsCollection.GetView(FansKey); }
        }

        public ICollectionView Temps
        {
            get { return this.SensorsCollection.GetView(TempsKey); }
        }

        public ICollectionView Leds
        {
            get { return this.SensorsCollection.GetView(LedsKey); }
        }

        protected override bool UseNumberInTitle
        {
            get { return true; }
        }

        /// <summary>
        /// The same DevicePathToken is parsed here as a sensor type and again in UpdateLedColor as
        /// an address, so one token carries both. Tokens that are neither LedColor nor
        /// FirmwareVersion are left to SensorsCollection.ProcessData.
        /// </summary>
        public override void ProcessData(DeviceCommunicationData data)
        {
            var token = this.tokenParser.GetEnumValue<CoolitSensorType>(data.DevicePathToken);
            switch (token)
            {
                case CoolitSensorType.LedColor:
                    this.UpdateLedColor(data);
                    break;
                case CoolitSensorType.FirmwareVersion:
                    this.FirmwareVersion = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
                    break;
                default:
                    this.SensorsCollection.ProcessData(data);
                    break;
            }
        }

        public void OnProfileChange(string s)
        {
            // The casts hold because each view admits only the type it is cast to here.
            foreach (var fan in this.Fans)
            {
                this.UpdateFanState((WhiptailFanSensorViewModel)fan);
            }

            foreach (var led in this.Leds)
            {
                this.UpdateLedState((CoolitLedColorSensorViewModel)led);
            }
        }

        /// <summary>
        /// Builds a command from the LED's current settings addressed to Port0, sends it, and only
        /// then has the LED refresh its value.
        /// </summary>
        internal void UpdateLedState(CoolitLedColorSensorViewModel led)
        {
            var command = CoolitCommunicationDataHelper.CreateLedCommunicationDataFromSettings(
                CoolitSensorAddress.Port0,
                led.CurrentSettings);
            this.commonServices.DataService.SendControlData(command);
            led.UpdateValue();
        }

        /// <summary>
        /// The command uses the fan's own port index, and the fan view model is not refreshed
        /// afterwards.
        /// </summary>
        internal void UpdateFanState(WhiptailFanSensorViewModel fan)
        {
            var command = CoolitCommunicationDataHelper.CreateFanCommunicationDataFromSettings(
               fan.SensorId.PortIndex,
               fan.CurrentFanSettings);
            this.commonServices.DataService.SendControlData(command);
        }

        /// <summary>
        /// Finds the LED whose PortIndex equals the address decoded from the token. If several LEDs
        /// match, the first one wins. If none matches, the color bytes are dropped.
        /// </summary>
        private void UpdateLedColor(DeviceCommunicationData data)
        {
            var channel = this.tokenParser.GetEnumValue<CoolitSensorAddress>(data.DevicePathToken);
            var led = this.Leds
                .Cast<CoolitLedColorSensorViewModel>()
                .ToList()
                .Where(sensor => sensor.SensorId.PortIndex == channel)
                .FirstOrDefault();
            if (led != null)
            {
                led.Value = new RgbColor(data.Data);
            }
        }
    }
}
