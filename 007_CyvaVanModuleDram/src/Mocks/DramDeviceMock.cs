namespace CyvaVan.Module.Dram.Mocks
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.Dram;
    using CyvaVan.Common.Shared.Communication;
    using CyvaVan.Common.Shared.DataSerialization.Dram;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Common.Shared.Utils;

    /// <summary>
    /// Implements the DRAM device.
    /// </summary>
    internal class DramDeviceMock
    {
        private const int controllerIndex = 0;

        private readonly int index;
        private readonly int deviceIndex;

        private readonly string manufacturer = "Elmetec";
        private readonly string partNumber;
        private readonly string serial;

        /// <summary>
        /// Initializes a new instance of the <see cref="DramDeviceMock"/> class.
        /// </summary>
        /// <param name="index">Index into scan device list.</param>
        /// <param name="deviceIndex">Index into scan device list.</param>
        internal DramDeviceMock(int index, int deviceIndex)
        {
            this.index = index;
            this.deviceIndex = deviceIndex;

            this.partNumber = string.Format("CMU04MG7053D-{0}", index);
            // The serial is random and fixed at six digits, for example 42 becomes "000042"; it is
            // not part of the instance identity.
            this.serial = new Random().Next(0, 1000000).ToString("D6");
        }

        /// <summary>
        /// Gets device name.
        /// </summary>
        public DeviceInstance DeviceInstance
        {
            get
            {
                return new DeviceInstance("dram", "1b1c", this.partNumber);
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
            var dataFactory = new DeviceCommunicationDataFactory(this.DeviceInstance, DramPathTokenParser.Instance);
            List<DeviceCommunicationData> communicationData = new List<DeviceCommunicationData>();

            communicationData.Add(
                dataFactory.CreateData(
                    string.Format("{0} {1}", this.Manufacturer, this.PartNumber),
                    DramSensorType.DeviceName));

            // The value falls in the range 23 to 26.96: Next(0, 100) minus 50 gives -50 to 49, and
            // dividing by 25 gives -2 to 1.96. A new Random is made on each call.
            float temperature = 25 + ((new Random().Next(0, 100) - 50) / 25f);

            // Only one temperature sensor is simulated, and it is reported under a fixed label.
            communicationData.Add(
                dataFactory.CreateDataWithName(temperature, "Temp #1", DramSensorType.Temperature));

            visitor.Visit(communicationData.ToArray());

            return CompletedTask.Empty;
        }
    }
}
