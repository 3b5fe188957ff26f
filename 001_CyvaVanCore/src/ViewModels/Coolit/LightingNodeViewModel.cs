/*
 * Shows one lighting node with two LED channels. Both LED sensors, on Port1 and Port2, are created
 * once at construction and registered with LightingNodeMediator. ProcessData handles LedColor
 * messages, which update the LED on the reported channel, and FirmwareVersion messages. It ignores
 * every other sensor type. On a profile change, both LEDs' current settings are sent to the device
 * and each LED's value is refreshed.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.Coolit;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Coolit;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Core.DeviceDefinitions;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Mediators;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.Coolit
{
    public class LightingNodeViewModel : DeviceViewModelBase, IContainsFirmwareVersion, IReactProfileChanging
    {
        /// <summary>
        /// The factory is not passed to the base class; it is used only in this constructor to
        /// build the two LEDs.
        /// </summary>
        public LightingNodeViewModel(DeviceInstance instance, IAppCommonServices services, SensorViewModelFactory factory) : base(instance, services) 
        {
            commonServices = services;
            // Only messages accepted by IsThisDeviceData reach ProcessData; the returned
            // subscription is not kept.
            commonServices.DataService.Data.Where(IsThisDeviceData).Subscribe(ProcessData);
            Title = "LightingNodeView.Title";
            DeviceNameForSensorPrefix = "LN";

            // The cast requires the factory to return a CoolitLedColorSensorViewModel for a
            // Led-type ID; any other type throws InvalidCastException here.
            led1 = (CoolitLedColorSensorViewModel)factory.CreateCoolitSensorViewModel(this, new CoolitSensorID(CoolitSensorType.Led, CoolitSensorAddress.Port1));
            LightingNodeMediator.RegisterLed(this, led1);
            led2 = (CoolitLedColorSensorViewModel)factory.CreateCoolitSensorViewModel(this, new CoolitSensorID(CoolitSensorType.Led, CoolitSensorAddress.Port2));
            LightingNodeMediator.RegisterLed(this, led2);
        }

        public CoolitLedColorSensorViewModel Led1 { get { return led1; } }
        public CoolitLedColorSensorViewModel Led2 { get { return led2; } }

        public string FirmwareVersion
        {
            get { return firmwareVersion; }
            set { Set(ref firmwareVersion, value); }
        }

        protected override bool UseNumberInTitle
        {
            get { return true; }
        }
        
        public override void ProcessData(DeviceCommunicationData data)
        {
            var sensorType = tokenParser.GetEnumValue<CoolitSensorType>(data.DevicePathToken);

            // The switch has no default branch, so other sensor types fall through with no effect.
            switch(sensorType)
            {
                case CoolitSensorType.LedColor:
                    UpdateLedColor(data);
                    break;
                case CoolitSensorType.FirmwareVersion:
                    FirmwareVersion = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
                    break;
            }
        }

        public void OnProfileChange(string s)
        {
            UpdateLedState(led1);
            UpdateLedState(led2);
        }

        internal void UpdateLedState(CoolitLedColorSensorViewModel led)
        {
            // Unlike the cooler, the packet uses the LED's own port, so Led1 and Led2 each address
            // their own channel.
            var ledData = CoolitCommunicationDataHelper.CreateLedCommunicationDataFromSettings(led.SensorId.PortIndex, led.CurrentSettings);
            commonServices.DataService.SendControlData(ledData);
            led.UpdateValue();
        }

        private void UpdateLedColor(DeviceCommunicationData data)
        {
            var channel = tokenParser.GetEnumValue<CoolitSensorAddress>(data.DevicePathToken);
            // Any channel that does not match Led1's port goes to Led2. For example, Port2 selects
            // Led2, and so does any address other than Port1.
            var led = Led1.SensorId.PortIndex == channel ? Led1 : Led2;
            led.Value = new RgbColor(data.Data);
        }

        #region Data members

        private readonly IAppCommonServices commonServices;
        /// <summary>
        /// Starts as an empty string, not null, until a FirmwareVersion message arrives.
        /// </summary>
        private string firmwareVersion = string.Empty;
        private readonly CoolitLedColorSensorViewModel led1;
        private readonly CoolitLedColorSensorViewModel led2;
        private readonly CoolitPathTokenParser tokenParser = CoolitPathTokenParser.Instance;

        #endregion
    }
}
