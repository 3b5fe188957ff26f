/*
 * Turns register reads of one power supply into communication data, and control data into register
 * writes. ReadData reads four device-wide values, then current and voltage for each of three
 * output pages, all through the inherited Registers. ProcessControlData decodes the controller and
 * page from the data's path token and writes the payload, skipping data that carries an external
 * temperature setting.
 */
using System.Collections.Generic;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.PowerSupplyUnit;
using CyvaVan.Common.Shared.DataSerialization.PowerSupplyUnit;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;

namespace CyvaVan.Module.HidDevices.PowerSupplyUnit
{
    /// <summary>
    /// An HX power supply: input, temperature, fan and the voltage and current of each output.
    /// </summary>
    public class PowerSupplyUnitDevice : HidDeviceBase
    {
        private static readonly PowerSupplyUnitPathTokenParser TokenParser = PowerSupplyUnitPathTokenParser.Instance;

        /// <summary>
        /// The order of this array sets the order of the per-page readings. Each page's enum value,
        /// cast to int, is the register index used for that output.
        /// </summary>
        private static readonly PowerSupplyUnitPageAddress[] Pages =
        {
            PowerSupplyUnitPageAddress.Output12V, PowerSupplyUnitPageAddress.Output5V, PowerSupplyUnitPageAddress.Output3V
        };

        public PowerSupplyUnitDevice(DeviceInstance instance, IHidRegisters registers) : base(instance, registers)
        {
        }

        public override IEnumerable<DeviceCommunicationData> ReadData(IGroupsService groupsService)
        {
            var factory = new DeviceCommunicationDataFactory(Instance, TokenParser);
            var result = new List<DeviceCommunicationData>
            {
                factory.CreateData(ReadText(PowerSupplyUnitSensorType.ManufacturersModel), PowerSupplyUnitSensorType.ManufacturersModel),
                factory.CreateData((double)ReadNumber(PowerSupplyUnitSensorType.InputVoltage), PowerSupplyUnitSensorType.InputVoltage),
                factory.CreateData((double)ReadNumber(PowerSupplyUnitSensorType.Temperature), PowerSupplyUnitSensorType.Temperature),
                factory.CreateData((double)ReadNumber(PowerSupplyUnitSensorType.FanSpeed), PowerSupplyUnitSensorType.FanSpeed)
            };

            // The reader computes each output's power when its voltage or current arrives, and
            // the total after the last page's voltage, so voltage comes after current.
            foreach (var page in Pages)
            {
                // The page is used twice: cast to int as the register index, and handed to the
                // factory along with the reading.
                result.Add(factory.CreateData((double)ReadNumber(PowerSupplyUnitSensorType.OutputCurrent, (int)page), PowerSupplyUnitSensorType.OutputCurrent, page));
                result.Add(factory.CreateData((double)ReadNumber(PowerSupplyUnitSensorType.OutputVoltage, (int)page), PowerSupplyUnitSensorType.OutputVoltage, page));
            }

            // The list holds 4 + 2 × 3 = 10 entries and is built eagerly rather than yielded, so
            // all ten reads happen during this call.
            return result;
        }

        public override void ProcessControlData(DeviceCommunicationData data)
        {
            // External temperatures have no register here; the supply's own sensor drives its fan.
            if (TokenParser.GetEnumValue<ExternalTemperatureSetting>(data.DevicePathToken) != ExternalTemperatureSetting.None)
            {
                return;
            }

            // Controller and page both come from the same token. As in ReadData, the page's enum
            // value becomes the write index.
            var controller = TokenParser.GetEnumValue<PowerSupplyUnitControllerType>(data.DevicePathToken);
            var page = TokenParser.GetEnumValue<PowerSupplyUnitPageAddress>(data.DevicePathToken);
            // data.Data goes to the register as sent, with no conversion or range check here.
            Registers.Write(controller, (int)page, data.Data);
        }
    }
}
