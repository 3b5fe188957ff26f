/*
 * Drives a device with two LED strips that, unlike the Antigua view model, keeps no firmware or
 * bootloader versions. The constructor subscribes ProcessData to DataService messages filtered by
 * IsThisDeviceData, creates both strip view models through the sensor factory, wires their dirty
 * notifications and starts the effect controller. ProcessData acts only on LedColor, which
 * recolours groups in Temperature mode, and on the first Protocol report. Outgoing LED payloads
 * are wrapped with the Led controller token and this device's InstanceKey.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Text;

using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.Services;
using CyvaVan.Core.Services.Interfaces;
using CyvaVan.Core.ViewModels.ProDevices;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.BarbudaAntigua.Barbuda
{
    public sealed class BarbudaLedDeviceViewModel
        : BarbudaAntiguaLedDeviceViewModelBase
    {
        /// <summary>
        /// Holds the subscription that keeps ProcessData receiving this device's messages.
        /// </summary>
        private readonly IDisposable subscription;

        public BarbudaLedDeviceViewModel(
            DeviceInstance instance,
            IAppCommonServices appCommonServices,
            SensorViewModelFactory factory)
            : base(instance, appCommonServices, factory)
        {
            Title = "Barbuda.Title";

            DeviceNameForSensorPrefix = "CP LED";

            // The stream comes from the constructor argument rather than from Services. The
            // subscription starts before Led1 and Led2 exist, and the null check in UpdateLedColor
            // drops any LedColor message handled in the meantime.
            subscription = appCommonServices.DataService.Data
                .Where(this.IsThisDeviceData)
                .Subscribe(this.ProcessData);

            // Each strip gets its own ProDeviceSensorID, and the two differ only in LedIndex:
            // Index0 for Led1 and Index1 for Led2.
            Led1 = (BarbudaLedStripSensorViewModel)factory.CreateProDeviceSensorViewModel(this, new ProDeviceSensorID(
                ProDeviceSensorType.LedStrip,
                ProDeviceFanIndexType.Index0,
                ProDeviceTempIndexType.Index0,
                ProDeviceVoltageIndexType.Voltage3V)
            {
                LedIndex = ProDeviceLedStripIndexType.Index0
            });
            Led2 = (BarbudaLedStripSensorViewModel)factory.CreateProDeviceSensorViewModel(this, new ProDeviceSensorID(
                ProDeviceSensorType.LedStrip,
                ProDeviceFanIndexType.Index0,
                ProDeviceTempIndexType.Index0,
                ProDeviceVoltageIndexType.Voltage3V)
            {
                LedIndex = ProDeviceLedStripIndexType.Index1
            });

            this.Led1.IsDirtyChanged += this.OnIsDirtyChanged;
            this.Led2.IsDirtyChanged += this.OnIsDirtyChanged;
            this.SelectFirstItem((LedStripSensorViewModelBase)this.Led1, false);

            // Passes true only when the playback modes include Hardware.
            StartEffectController(PlaybackModes.Any((ProDevicePlaybackMode m) => m == ProDevicePlaybackMode.Hardware));
        }

        /// <summary>
        /// Sensor types not listed are ignored; firmware and bootloader version messages fall into
        /// that case.
        /// </summary>
        public override void ProcessData(DeviceCommunicationData data)
        {
            ProDeviceSensorType type = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceSensorType>(data.DevicePathToken);
            switch (type)
            {
                case ProDeviceSensorType.LedColor:
                    this.UpdateLedColor(data);
                    break;
                case ProDeviceSensorType.Protocol:
                    // The first Protocol report wins: its first payload byte becomes the protocol,
                    // and later reports are ignored.
                    if (Protocol == ProDeviceProtocol.Unknown)
                    {
                        Protocol = (ProDeviceProtocol)data.Data[0];
                    }
                    break;
                case ProDeviceSensorType.LedStrip:
                    break;
                default:
                    break;
            }
        }

        protected override DeviceCommunicationData PrepareCommunicationData(byte[] data)
        {
            // The payload bytes are sent unchanged under the Led controller token.
            return new DeviceCommunicationData(
                this.InstanceKey,
                ProDevicePathTokenParser.Instance.CreateToken(
                    ProDeviceControllerType.Led),
                data);
        }

        private void UpdateLedColor(DeviceCommunicationData data)
        {
            ProDeviceLedStripIndexType ledStripIndex = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceLedStripIndexType>(data.DevicePathToken);
            var ledGroupIndex = (int)ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceLedGroupIndexType>(data.DevicePathToken);

            // Strip index Index0 maps to Led1, and every other value maps to Led2.
            var ledStripVM = ledStripIndex == ProDeviceLedStripIndexType.Index0 ? Led1 : Led2;
            // The group index must be below the strip's group count; for example, index 1 on a
            // strip with one group is dropped.
            if (ledStripVM != null && ledStripVM.LedStripGroups.Count > ledGroupIndex)
            {
                var group = ledStripVM.LedStripGroups[ledGroupIndex];
                // Colours are applied only to groups in Temperature mode.
                if (group.LedStripGroupMode == LedStripGroupMode.Temperature)
                {
                    group.TempControllableColor = new RgbColor(data.Data);
                }
            }
        }

        protected override void ShowProtocolCompatibilityWarning()
        {
            // Both the warning text and the second text are looked up by key through
            // StringProvider.
            this.ShowDialog(
                this.Services.StringProvider.GetString("Barbuda.ProtocolCompatibilityWarning"),
                this.Services.StringProvider.GetString("CopyTo"));
        }
    }
}
