/*
 * Fake cooler device that, on each Accept, hands a visitor one batch of four readings:
 * temperature, fan rpm, pump rpm and firmware version. The sequence is lazy, and DoAccept
 * materializes it with ToArray, so the temperature is generated again around its base value on
 * every visit. All the work runs synchronously, and Accept returns a task that has already
 * completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.AsetekCooler;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Module.AsetekCooler.Mocks
{
    internal class AsetekCoolerDeviceMock : IDeviceComponent
    {
        public DeviceInstance Instance { get; private set; }

        protected readonly DeviceCommunicationDataFactory factory;
        /// <summary>
        /// Base value handed to DeviationGenerator together with 0.5 on every visit.
        /// </summary>
        protected float temperature = 42;
        protected ushort fan;
        /// <summary>
        /// 0x05A4 is 1444, and fan stays at 0. Both are sent as the two bytes from
        /// BitConverter.GetBytes, in the machine's byte order.
        /// </summary>
        protected ushort pump = 0x05A4;

        public AsetekCoolerDeviceMock(DeviceInstance instance)
        {
            Instance = instance;
            // The factory binds data to this instance and the cooler token parser. Only the
            // temperature reading uses it; the other readings build their tokens directly with the
            // same parser.
            factory = new DeviceCommunicationDataFactory(Instance, AsetekCoolerPathTokenParser.Instance);
        }

        public Task Accept(ISensorVisitor visitor)
        {
            DoAccept(visitor);
            return Task.FromResult<object>(null);
        }

        private void DoAccept(ISensorVisitor visitor)
        {
            visitor.Visit(EnumerateSensors().ToArray());
        }

        protected IEnumerable<DeviceCommunicationData> EnumerateSensors()
        {
            yield return factory.CreateData((float)DeviationGenerator.Generate((double)temperature, 0.5),
                                            AsetekCoolerSensorType.Temperature);

            yield return new DeviceCommunicationData(Instance, AsetekCoolerPathTokenParser.Instance.CreateToken(AsetekCoolerSensorType.FanRpm), BitConverter.GetBytes(fan));

            yield return new DeviceCommunicationData(Instance, AsetekCoolerPathTokenParser.Instance.CreateToken(AsetekCoolerSensorType.PumpRpm), BitConverter.GetBytes(pump));

            yield return new DeviceCommunicationData(Instance, AsetekCoolerPathTokenParser.Instance.CreateToken(AsetekCoolerSensorType.FirmwareVersion), ByteDataSerializer.ConvertToBytes("0.1.1.1"));
        }
    }
}
