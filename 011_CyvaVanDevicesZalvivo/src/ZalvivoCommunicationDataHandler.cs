/*
 * Reads one power supply through IZalvivoDevice into a batch of DeviceCommunicationData and
 * applies incoming control data back to it. Visit awaits each reading in turn in a fixed order and
 * hands the whole batch to the visitor in one call, so a failing read stops the batch before
 * anything is delivered. ProcessControlData decodes the controller type and output index from the
 * path token and calls the matching writer. Fan power writes, including those from
 * SetAllFans100Percents, are also passed to ZalvivoDevice.CacheFanPower for this instance.
 * SetAllFans100Percents sets the device's forced-full-speed flag, and a user-chosen fan mode
 * clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.Zalvivo;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Flextronics;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Devices.Zalvivo.Interface;
using CyvaVan.Devices.Zalvivo.Zalvivo;

namespace CyvaVan.Devices.Zalvivo
{
    /// <summary>
    /// Turns one opened power supply into sensor data and applies control data to it. Values are
    /// tagged with FlextronicsPathTokenParser tokens: the sensor type plus the page, the 12 V output
    /// or the temperature sensor they belong to.
    /// </summary>
    internal class ZalvivoCommunicationDataHandler
    {
        /// <summary>
        /// Only these three rails get per-page output readings; the 5 V standby and −12 V pages are
        /// not read.
        /// </summary>
        private static readonly FlextronicsPageType[] OutputPages = { FlextronicsPageType.Plus12V, FlextronicsPageType.Plus5V, FlextronicsPageType.Plus3Dot3V };

        private readonly IZalvivoDevice device;

        private readonly DeviceInstance instance;

        private readonly FlextronicsPathTokenParser tokenParser = FlextronicsPathTokenParser.Instance;

        /// <summary>
        /// Ties every value it creates to this instance and to the shared token parser.
        /// </summary>
        private readonly DeviceCommunicationDataFactory factory;

        public ZalvivoCommunicationDataHandler(IZalvivoDevice device, DeviceInstance instance)
        {
            this.device = device;
            this.instance = instance;
            this.factory = new DeviceCommunicationDataFactory(instance, tokenParser);
        }

        public async Task Visit(ISensorVisitor visitor)
        {
            // All reads go through the device's sensor reader, but the model string comes straight
            // from the device.
            ISensorReader reader = device.SensorReader;
            var data = new List<DeviceCommunicationData>
            {
                factory.CreateData(device.Model, FlextronicsSensorType.DeviceModel),
                factory.CreateData(await reader.GetFirmwareVersion(), FlextronicsSensorType.FirmwareVersion)
            };

            // Adds one temperature value for each member of FlextronicsTemperatureType, tagged
            // with that member.
            foreach (FlextronicsTemperatureType temperature in Enum.GetValues(typeof(FlextronicsTemperatureType)))
            {
                data.Add(factory.CreateData(await reader.GetTemperature(temperature), FlextronicsSensorType.Temperature, temperature));
            }

            data.Add(factory.CreateData(await reader.GetCurrentIn(), FlextronicsSensorType.CurrentIn));
            data.Add(factory.CreateData(await reader.GetVoltageIn(), FlextronicsSensorType.VoltageIn));
            data.Add(factory.CreateData(await reader.GetPowerIn(), FlextronicsSensorType.PowerIn));
            data.Add(factory.CreateData(await reader.GetPMBusTotalPower(), FlextronicsSensorType.PowerOutTotal));

            foreach (FlextronicsPageType page in OutputPages)
            {
                data.Add(factory.CreateData(await reader.GetCurrentOut(page), FlextronicsSensorType.CurrentOut, page));
                data.Add(factory.CreateData(await reader.GetVoltageOut(page), FlextronicsSensorType.VoltageOut, page));
                data.Add(factory.CreateData(await reader.GetPowerOut(page), FlextronicsSensorType.PowerOut, page));
                data.Add(factory.CreateData(await reader.GetUnderVoltageFaultLimitOut(page), FlextronicsSensorType.UnderVoltageFaultLimitOut, page));
                data.Add(factory.CreateData(await reader.GetOverVoltageFaultLimitOut(page), FlextronicsSensorType.OverVoltageFaultLimitOut, page));
            }

            data.Add(factory.CreateData(await reader.GetFanMode(), FlextronicsSensorType.FanMode));
            data.Add(factory.CreateData(await reader.GetFanPower(), FlextronicsSensorType.FanPower));
            data.Add(factory.CreateData(await reader.GetFanSpeed(), FlextronicsSensorType.FanSpeed));
            data.Add(factory.CreateData(await reader.IsSingleRailCompatible(), FlextronicsSensorType.SingleRailCompatible));

            // The model's PCIe outputs, then the ATX and SATA outputs every model has.
            var outputs = Enum.GetValues(typeof(FlextronicsOutput12VIndexType)).Cast<FlextronicsOutput12VIndexType>()
                .Where(o => (int)o < FlextronicsDeviceDefinition.GetPCIeChannelsCount(device.Model) || o == FlextronicsOutput12VIndexType.ATX || o == FlextronicsOutput12VIndexType.SATA);
            // For example, if the model reports 6 PCIe channels, outputs with values 0 to 5 are
            // read along with ATX and SATA; each output's enum value is the index passed to the
            // reader.
            foreach (FlextronicsOutput12VIndexType output in outputs)
            {
                byte index = (byte)output;
                data.Add(factory.CreateData(await reader.Get12VOutputCurrent(index), FlextronicsSensorType.Current12V, output));
                data.Add(factory.CreateData(await reader.Get12VOutputPower(index), FlextronicsSensorType.Power12V, output));
                data.Add(factory.CreateData(await reader.Get12VOutputOverCurrentPotectionEnabled(index), FlextronicsSensorType.Output12VOverCurrentPotectionEnabled, output));
                data.Add(factory.CreateData(await reader.Get12VOutputOverCurrentLimit(index), FlextronicsSensorType.Output12VOverCurrentLimit, output));
            }

            visitor.Visit(data.ToArray());
        }

        public async Task ProcessControlData(DeviceCommunicationData data)
        {
            IControllerWriter writer = device.ControllerWriter;
            // The output index is decoded for every message, but only the two 12 V output cases
            // use it.
            byte index = (byte)tokenParser.GetEnumValue<FlextronicsOutput12VIndexType>(data.DevicePathToken);
            // Controller types without a case here are ignored.
            switch (tokenParser.GetEnumValue<FlextronicsControllerType>(data.DevicePathToken))
            {
                case FlextronicsControllerType.FanMode:
                    // A fan mode chosen by the user ends a forced full speed.
                    device.SetAllFans100Percents(false);
                    await writer.SetFanMode(ByteDataDeserializer.ConvertEnumFromBytes<FlextronicsNativeFanModeType>(data.Data));
                    break;
                case FlextronicsControllerType.FanPower:
                    // The power byte is written first and cached only if the write completes.
                    await writer.SetFanPower(data.Data[0]);
                    ZalvivoDevice.CacheFanPower(instance, data.Data[0]);
                    break;
                case FlextronicsControllerType.Output12VOverCurrentPotectionEnabled:
                    await writer.Set12VOutputOverCurrentPotectionEnabled(index, ByteDataDeserializer.ConvertBooleanFromBytes(data.Data));
                    break;
                case FlextronicsControllerType.Output12VOverCurrentLimit:
                    await writer.Set12VOutputOverCurrentLimit(index, ByteDataDeserializer.ConvertIntFromBytes(data.Data));
                    break;
                case FlextronicsControllerType.OCPMode:
                    await writer.SetOCPMode(ByteDataDeserializer.ConvertEnumFromBytes<FlextronicsOCPMode>(data.Data));
                    break;
            }
        }

        public async Task SetAllFans100Percents()
        {
            // Manual mode is set before the 100 percent power. The forced-full-speed flag is set
            // last, so it stays as it was if either write throws.
            await device.ControllerWriter.SetFanMode(FlextronicsNativeFanModeType.Manual);
            await device.ControllerWriter.SetFanPower(100);
            ZalvivoDevice.CacheFanPower(instance, 100);
            device.SetAllFans100Percents(true);
        }
    }
}
