/*
 * Represents one memory module as seen through the SPD data of the CPU-ID SDK, and reports its
 * readings to a sensor visitor. The constructor reads part number, manufacturer and serial once,
 * and builds the display name from the first two. Accept gathers live sensor values through the
 * memory-module reading strategy and keeps one reading per sensor type. It sends those readings
 * after the name and manufacturer in a single visit. AcceptDeviceName sends only the name. Both
 * return an already completed task, so their work is finished before they return.
 */
namespace CyvaVan.Module.Dram
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.CpuId;
    using CyvaVan.Common.DevicesDefinitions.Dram;
    using CyvaVan.Common.Shared.Communication;
    using CyvaVan.Common.Shared.DataSerialization;
    using CyvaVan.Common.Shared.DataSerialization.Dram;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Common.Shared.Utils;
    using CyvaVan.Module.Common;
    using CyvaVan.Module.CpuId;

    /// <summary>
    /// Implements the DRAM device.
    /// </summary>
    internal class DramDevice
    {
        private const int controllerIndex = 0;

        /// <summary>
        /// index is the SPD slot queried in the constructor, while deviceIndex is handed to the
        /// sensor reading strategy in Accept; the constructor takes them separately, so they need
        /// not match.
        /// </summary>
        private readonly int index;
        /// <summary>
        /// orderIndex is passed into every DeviceInstance this object builds, next to the
        /// identifier derived from the part number.
        /// </summary>
        private readonly int orderIndex;
        private readonly int deviceIndex;

        /// <summary>
        /// May be null; then the string fields below stay null and are passed as null to the
        /// serializer in Accept and AcceptDeviceName.
        /// </summary>
        private readonly ICpuIdRemote sdk;
        private readonly string partNumber;
        private readonly string manufacturer;
        private readonly string serial;
        private readonly string deviceName;

        /// <summary>
        /// Initializes a new instance of the <see cref="DramDevice"/> class.
        /// </summary>
        /// <param name="sdk">Cpu id sdk instance.</param>
        /// <param name="index">Index into scan device list.</param>
        /// <param name="deviceIndex">Index into scan device list.</param>
        /// <param name="orderIndex">The order index.</param>
        internal DramDevice(ICpuIdRemote sdk, int index, int deviceIndex, int orderIndex)
        {
            this.index = index;
            this.deviceIndex = deviceIndex;
            this.orderIndex = orderIndex;

            this.sdk = sdk;

            if (this.sdk != null)
            {
                this.partNumber = this.sdk.GetSPDModulePartNumber(index);
                this.manufacturer = this.sdk.GetSPDModuleManufacturer(index);
                this.serial = this.sdk.GetSPDModuleSerialNumber(index);

                // The display name depends on both manufacturer and part number, so it must be
                // built after both SPD reads above.
                this.deviceName = DramNameHelper.GetDramName(this.manufacturer, this.partNumber);
            }
            else
            {
                deviceIndex = -1;
            }
        }

        /// <summary>
        /// Gets device name.
        /// </summary>
        public DeviceInstance DeviceInstance
        {
            get
            {
                // Built anew on each access; the identifier comes from the part number through
                // GetDramSerial, not from the SPD serial read in the constructor.
                return new DeviceInstance("dram", "1b1c", DramNameHelper.GetDramSerial(this.partNumber), this.orderIndex);
            }
        }

        /// <summary>
        /// Gets manufacturer name.
        /// </summary>
        public string Manufacturer
        {
            get { return this.manufacturer; }
        }

        /// <summary>
        /// Gets device part number.
        /// </summary>
        public string PartNumber
        {
            get { return this.partNumber; }
        }

        /// <summary>
        /// Accepts sensor visitor.
        /// </summary>
        /// <param name="visitor">Visitor instance.</param>
        /// <returns>Ongoing operation.</returns>
        public Task Accept(ISensorVisitor visitor)
        {
            List<DeviceCommunicationData> sensorsData = new List<DeviceCommunicationData>();

            // Records which sensor types are already stored: if the strategy reports the same type
            // twice, only the first value is kept.
            var collectedSensorTypes = new HashSet<CpuIdDeviceSensorType>();
            SensorReadingStrategy strategy = SensorReadingStrategy.MemoryModule;
            // Initialize is called on every Accept, immediately before CollectData, with this
            // module's SDK and deviceIndex.
            strategy.Initialize(this.sdk, deviceIndex);
            strategy.CollectData((deviceType, sensorType, name, value) =>
            {
                if (collectedSensorTypes.Add(sensorType))
                {
                    // The CPU-ID sensor type is mapped to the DRAM sensor type by member name via
                    // Enum.Parse, which throws ArgumentException when no DramSensorType member has
                    // that name.
                    sensorsData.Add(
                        new DeviceCommunicationData(
                            this.DeviceInstance,
                            DramPathTokenParser.Instance.CreateToken((DramSensorType)Enum.Parse(typeof(DramSensorType), sensorType.ToString())),
                            ByteDataSerializer.ConvertToBytes(value)));
                }
            });

            // The sensor list is read after CollectData returns, so only readings delivered by
            // then are sent; name and manufacturer come first, followed by sensor values in
            // collection order.
            List<DeviceCommunicationData> communicationData = new List<DeviceCommunicationData>();

            communicationData.Add(
                   new DeviceCommunicationData(
                       this.DeviceInstance,
                       DramPathTokenParser.Instance.CreateToken(DramSensorType.DeviceName),
                       ByteDataSerializer.ConvertToBytes(this.deviceName)));

            communicationData.Add(
                new DeviceCommunicationData(
                    this.DeviceInstance,
                    DramPathTokenParser.Instance.CreateToken(DramSensorType.Manufacturer),
                    ByteDataSerializer.ConvertToBytes(this.manufacturer)));

            communicationData.AddRange(sensorsData);
            visitor.Visit(communicationData.ToArray());

            return CompletedTask.Empty;
        }

        /// <summary>
        /// Sends device name.
        /// </summary>
        /// <param name="visitor">The visitor.</param>
        /// <returns>Ongoing operation.</returns>
        public Task AcceptDeviceName(ISensorVisitor visitor)
        {
            // Uses the same token and value as the first entry Accept sends.
            DeviceCommunicationData data = new DeviceCommunicationData(
                this.DeviceInstance,
                DramPathTokenParser.Instance.CreateToken(DramSensorType.DeviceName),
                ByteDataSerializer.ConvertToBytes(this.deviceName));

            visitor.Visit(new DeviceCommunicationData[] { data });

            return CompletedTask.Empty;
        }
    }
}
