/*
 * Backs an LED device with two strips: it listens to the shared device data stream for messages
 * addressed to this device and owns one strip sensor view model per strip. Each incoming message
 * is sorted by the sensor type parsed from its path token. A color message updates one group of
 * one strip, and the first protocol message fixes the protocol. Outgoing payloads produced by the
 * base class go through PrepareCommunicationData, which addresses them to the LED controller. The
 * subscription is made before Led1 and Led2 are assigned, so a message handled that early finds a
 * null strip, and UpdateLedColor checks for that.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.BarbudaAntigua;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.ProDevices.Revenant
{
    public sealed class RevenantLedDeviceViewModel : BarbudaAntiguaLedDeviceViewModelBase
    {
        /// <summary>
        /// Subscription to this device's messages, made in the constructor.
        /// </summary>
        private readonly IDisposable subscription;

        public RevenantLedDeviceViewModel(DeviceInstance instance, IAppCommonServices appCommonServices, SensorViewModelFactory factory)
            : base(instance, appCommonServices, factory)
        {
            Title = "Revenant.Title";
            DeviceNameForSensorPrefix = "500D SE LED";
            // IsThisDeviceData lets through only messages for this instance, and each of them is
            // passed to ProcessData.
            subscription = appCommonServices.DataService.Data.Where(IsThisDeviceData).Subscribe(ProcessData);

            // The cast requires the factory to return a RevenantLedStripSensorViewModel for this
            // ID. Any other type throws InvalidCastException. The strip with index 0 becomes Led1.
            Led1 = (RevenantLedStripSensorViewModel)factory.CreateProDeviceSensorViewModel(this, new ProDeviceSensorID(ProDeviceSensorType.LedStrip)
                                                                                                     {
                                                                                                         LedIndex = ProDeviceLedStripIndexType.Index0
                                                                                                     });
            Led2 = (RevenantLedStripSensorViewModel)factory.CreateProDeviceSensorViewModel(this, new ProDeviceSensorID(ProDeviceSensorType.LedStrip)
                                                                                                     {
                                                                                                         LedIndex = ProDeviceLedStripIndexType.Index1
                                                                                                     });
            // Both strips share one dirty handler, so a change on either strip reaches the same
            // base-class logic.
            Led1.IsDirtyChanged += OnIsDirtyChanged;
            Led2.IsDirtyChanged += OnIsDirtyChanged;

            // This must come after Led1 is created, because Led1 is the strip passed in to be
            // selected first.
            SelectFirstItem(Led1, false);
            // The argument is true only when at least one playback mode is Hardware. An empty
            // PlaybackModes gives false.
            StartEffectController(PlaybackModes.Any(m => m == ProDevicePlaybackMode.Hardware));
        }

        /// <summary>
        /// Sensor types other than Color and Protocol are ignored.
        /// </summary>
        public override void ProcessData(DeviceCommunicationData data)
        {
            // Only the sensor type is read here. UpdateLedColor parses the same token again for
            // the strip and group indices.
            var proDeviceSensorType = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceSensorType>(data.DevicePathToken);
            switch (proDeviceSensorType)
            {
                case ProDeviceSensorType.LedColor:
                    UpdateLedColor(data);
                    break;
                case ProDeviceSensorType.Protocol:
                    // Only the first protocol message takes effect. Once Protocol is no longer
                    // Unknown, later values are dropped. A message with an empty payload would
                    // throw here, because Data[0] is read.
                    if (Protocol == ProDeviceProtocol.Unknown)
                    {
                        Protocol = (ProDeviceProtocol)data.Data[0];
                    }
                    break;
                case ProDeviceSensorType.LedStrip:
                    // Strip messages are accepted and ignored.
                    break;
                default:
                    break;
            }
        }

        protected override DeviceCommunicationData PrepareCommunicationData(byte[] data)
        {
            // Every outgoing payload is tagged with this instance's key and a path token for the
            // LED controller.
            return new DeviceCommunicationData(InstanceKey, ProDevicePathTokenParser.Instance.CreateToken(ProDeviceControllerType.Led), data);
        }

        private void UpdateLedColor(DeviceCommunicationData data)
        {
            ProDeviceLedStripIndexType ledIndex = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceLedStripIndexType>(data.DevicePathToken);
            int groupIndex = (int)ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceLedGroupIndexType>(data.DevicePathToken);

            // Only Index0 selects Led1; every other strip index falls through to Led2.
            LedStripSensorViewModelBase led = ledIndex == ProDeviceLedStripIndexType.Index0 ? Led1 : Led2;
            // The bounds check drops colors for groups that don't exist. For example, with 3
            // groups, groupIndex 3 fails because 3 > 3 is false.
            if (led != null && led.LedStripGroups.Count > groupIndex)
            {
                LedStripGroupViewModel group = led.LedStripGroups[groupIndex];
                // A color is applied only to a group in Temperature mode. Groups in any other mode
                // ignore it.
                if (group.LedStripGroupMode == LedStripGroupMode.Temperature)
                {
                    // The raw payload bytes are turned directly into an RgbColor.
                    group.TempControllableColor = new RgbColor(data.Data);
                }
            }
        }

        protected override void ShowProtocolCompatibilityWarning()
        {
            // Both dialog texts are looked up by key through the string provider each time the
            // warning is shown.
            this.ShowDialog(this.Services.StringProvider.GetString("Barbuda.ProtocolCompatibilityWarning"), this.Services.StringProvider.GetString("CopyTo"));
        }
    }
}
