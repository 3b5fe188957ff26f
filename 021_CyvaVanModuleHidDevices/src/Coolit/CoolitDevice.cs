/*
 * Reads a Coolit device's name, firmware version and per-port fan, pump, temperature and LED
 * colour values through its registers, and writes control data back. ReadData builds one
 * DeviceCommunicationData per reading, using port ranges from CoolitUtils for the model found from
 * the product id at construction. When a groups service is given, ReadData also writes group
 * temperatures to the fan ports. ProcessControlData picks its target from the path token: LED
 * external temperatures are dropped, fan external temperatures become manual fan temperatures, and
 * any other token is written to the controller and port it names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.Coolit;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Coolit;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;

namespace CyvaVan.Module.HidDevices.Coolit
{
    /// <summary>
    /// A Coolit cooler or fan hub: fans, pump, temperatures and LED per port.
    /// </summary>
    public class CoolitDevice : HidDeviceBase
    {
        /// <summary>
        /// A single shared parser decodes path tokens for both reads and writes.
        /// </summary>
        private static readonly CoolitPathTokenParser TokenParser = CoolitPathTokenParser.Instance;

        public CoolitDevice(DeviceInstance instance, IHidRegisters registers) : base(instance, registers)
        {
            // Model is fixed here once, and every port range below depends on it.
            Model = CoolitUtils.GetModelFromPid(instance.DeviceTypeInfo.Pid);
        }

        public CoolitModel Model { get; }

        public override IEnumerable<DeviceCommunicationData> ReadData(IGroupsService groupsService)
        {
            var factory = new DeviceCommunicationDataFactory(Instance, TokenParser);
            var result = new List<DeviceCommunicationData>
            {
                factory.CreateData(ReadText(CoolitSensorType.DeviceName), CoolitSensorType.DeviceName),
                factory.CreateData(ReadText(CoolitSensorType.FirmwareVersion), CoolitSensorType.FirmwareVersion)
            };

            // Fan and pump speeds go out as whole rpm, temperatures as double, colours as RGB.
            result.AddRange(Ports(CoolitSensorType.FanRpm).Select(a => factory.CreateData((int)ReadNumber(CoolitSensorType.FanRpm, (int)a), CoolitSensorType.FanRpm, a)));
            result.AddRange(Ports(CoolitSensorType.PumpRpm).Select(a => factory.CreateData((int)ReadNumber(CoolitSensorType.PumpRpm, (int)a), CoolitSensorType.PumpRpm, a)));
            result.AddRange(Ports(CoolitSensorType.Temperature).Select(a => factory.CreateData((double)ReadNumber(CoolitSensorType.Temperature, (int)a), CoolitSensorType.Temperature, a)));
            // LED colours are passed on as the registers return them, with no numeric conversion.
            result.AddRange(Ports(CoolitSensorType.LedColor).Select(a => factory.CreateData(Registers.Read(CoolitSensorType.LedColor, (int)a), CoolitSensorType.LedColor, a)));

            // Without a groups service the read only reports values and writes no fan temperature.
            if (groupsService != null)
            {
                // AddRange has already enumerated every Select, so all readings are taken before
                // these writes.
                ApplyGroupTemperatures(groupsService);
            }

            return result;
        }

        public override void ProcessControlData(DeviceCommunicationData data)
        {
            var externalTemperature = TokenParser.GetEnumValue<ExternalTemperatureSetting>(data.DevicePathToken);
            if (externalTemperature == ExternalTemperatureSetting.Led)
            {
                // The LED follows the liquid temperature only; the device takes no other.
                return;
            }

            if (externalTemperature == ExternalTemperatureSetting.Fan)
            {
                // External temperature: the port index, then the temperature as a double.
                var temperature = ByteDataDeserializer.ConvertDoubleFromBytes(data.Data.Skip(1).ToArray());
                // Byte 0 is the port, and the bytes from 1 on hold the double. It is narrowed to a
                // float and written as 4 bytes in the machine's byte order, so 35.5 becomes the
                // 4-byte float 35.5.
                Registers.Write(CoolitControllerType.FanManualTemperature, data.Data[0], BitConverter.GetBytes((float)temperature));
                return;
            }

            // Any other token names a port and a controller, and the data bytes are written
            // unchanged.
            var address = TokenParser.GetEnumValue<CoolitSensorAddress>(data.DevicePathToken);
            var controller = TokenParser.GetEnumValue<CoolitControllerType>(data.DevicePathToken);
            Registers.Write(controller, (int)address, data.Data);
        }

        private IEnumerable<CoolitSensorAddress> Ports(CoolitSensorType type)
        {
            // Range takes a start and a count: a first port of 1 with a count of 3 gives Port1,
            // Port2 and Port3.
            return Enumerable.Range(CoolitUtils.GetFirstPort(Model, type), CoolitUtils.GetMaxSensorsCount(Model, type)).Select(i => (CoolitSensorAddress)i);
        }

        /// <summary>
        /// A fan grouped with a temperature of another device follows that temperature instead
        /// of the cooler's own.
        /// </summary>
        private void ApplyGroupTemperatures(IGroupsService groupsService)
        {
            foreach (var address in Ports(CoolitSensorType.FanRpm))
            {
                // The sensor is named the way the group settings know it, built from the sensor
                // type, port and model.
                var sensor = new SensorInstance(Instance, CoolitUtils.GetCoolitSensorName(CoolitSensorType.FanRpm, address, Model));
                var groupSetting = groupsService.GetGroupSetting(sensor);
                // Only a group whose temperature comes from another device is applied; a group
                // using this cooler's own temperature is left to the device.
                if (groupSetting != null && groupSetting.Temp.ParentDevice != Instance)
                {
                    var temperature = groupsService.GetGroupTemperature(groupSetting.Temp);
                    // Uses the same 4-byte float layout as the external fan temperature in
                    // ProcessControlData.
                    Registers.Write(CoolitControllerType.FanManualTemperature, (int)address, BitConverter.GetBytes((float)temperature));
                }
            }
        }
    }
}
