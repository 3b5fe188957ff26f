/*
 * Decodes status items from a pro-device lighting node into firmware and bootloader strings,
 * connection state and capability entries, and turns LED sensor settings into outgoing commands.
 * ProcessData reads each item's path token as a ProDeviceSensorType and fills the matching
 * property. Token types not listed in its switch are ignored. On the settings side, only LED
 * sensors produce output: OnHardwareLed runs first, then the inherited HandleLed builds the
 * commands. Any other sensor yields EmptyOutput.
 */
using System;
using System.Collections.Generic;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.DeviceCache.Items.Settings.Device.Enums;
using CyvaVan.Module.ProDevices.Antigua;

namespace CyvaVan.DeviceCache.Items.Devices
{
    public class AntiguaDevice : BaseProDevice
    {
        public AntiguaDevice(string id, ICommunicationProvider communicationProvider)
            : base(id, communicationProvider)
        {
            DeviceName = "Lighting Node PRO";
        }
        public override void ProcessData(DeviceCommunicationData[] data)
        {
            foreach (var dataItem in data)
            {
                // The token decides how the payload bytes are read. Items whose type has no case
                // fall through the switch without changing the device.
                var t = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceSensorType>(dataItem.DevicePathToken);

                switch (t)
                {
                    case ProDeviceSensorType.FirmwareVersion:
                        FirmwareVersion = ByteDataDeserializer.ConvertStringFromBytes(dataItem.Data);
                        break;

                    case ProDeviceSensorType.BootloaderVersion:
                        BootloaderVersion = ByteDataDeserializer.ConvertStringFromBytes(dataItem.Data);
                        break;

                    case ProDeviceSensorType.Protocol:
                        // Only the first payload byte is passed to GetProtocol. Any further bytes
                        // are not read.
                        Capabilities["protocol"] = GetProtocol(dataItem.Data[0]);
                        break;

                    case ProDeviceSensorType.ConnectionState:
                        // The first byte is cast straight to BaseDeviceConnectionState, so the
                        // device must send the enum's numeric values.
                        State = (BaseDeviceConnectionState)dataItem.Data[0];
                        break;

                    case ProDeviceSensorType.Model:
                        var antiquaModel = (AntiquaModel)dataItem.Data[0];

                        // The cue-pid entry is written only for LightingNodePro. A report of any
                        // other model leaves Capabilities unchanged.
                        if (antiquaModel == AntiquaModel.LightingNodePro)
                        {
                            Capabilities["cue-pid"] = GetCuePid(antiquaModel);
                        }
                        break;
                }
            }
        }

        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForSensor(Settings.SensorSettingPair settings)
        {
            if (settings.Sensor.SensorType == Items.Sensors.SensorType.Led)
            {
                // OnHardwareLed is called before HandleLed builds the LED commands for this
                // sensor.
                OnHardwareLed();

                return HandleLed(settings);
            }

            return EmptyOutput;
        }


        /// <summary>
        /// Returns one id for LightingNodePro and a fallback for every other model. ProcessData
        /// calls it only for LightingNodePro, so the fallback is not reached from there.
        /// </summary>
        private Int32 GetCuePid(AntiquaModel model)
        {
            switch (model)
            {
                case AntiquaModel.LightingNodePro:
                    return 2228226;
            }

            return 2228224;
        }
    }
}
