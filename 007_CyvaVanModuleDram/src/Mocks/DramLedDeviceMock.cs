namespace CyvaVan.Module.Dram.Mocks
{
    using System;
    using System.Threading.Tasks;
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.Dram;
    using CyvaVan.Common.Shared.Communication;
    using CyvaVan.Common.Shared.DataSerialization;
    using CyvaVan.Common.Shared.DataSerialization.Dram;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Common.Shared.Settings.Led;
    using CyvaVan.Common.Shared.Utils;

    /// <summary>
    /// Implements the led DRAM device.
    /// </summary>
    internal class DramLedDeviceMock
    {
        private const int controllerIndex = 0;
        private const byte smbusBaseAddress = 0xb0;

        private const byte brightnessRegister = 0xA0;
        private const byte platoIntervalRegister = 0xA5;
        private const byte slopeIntervalRegister = 0xA4;
        private const byte versionRegister = 0xA7;

        private const string manufacturer = "Elmetec";

        private readonly int index;
        private readonly int slotIndex;
        private readonly string partNumber;

        /// <summary>
        /// Initializes a new instance of the <see cref="DramLedDeviceMock"/> class.
        /// </summary>
        /// <param name="index">Index into scan device list.</param>
        /// <param name="slotIndex">Index of slot the device located.</param>
        internal DramLedDeviceMock(int index, int slotIndex)
        {
            this.index = index;
            this.slotIndex = slotIndex;

            this.partNumber = string.Format("CMU04MG7053D-{0}", index);
        }

        /// <summary>
        /// Gets device name.
        /// </summary>
        public DeviceInstance DeviceInstance
        {
            get
            {
                return new DeviceInstance("dramled", "1b1c", this.partNumber);
            }
        }

        /// <summary>
        /// Gets device part number.
        /// </summary>
        public string PartNumber
        {
            get { return this.partNumber; }
        }

        /// <summary>
        /// Gets the seven bit address.
        /// </summary>
        /// <value>
        /// The seven bit address.
        /// </value>
        public byte SevenBitAddress
        {
            // Each slot maps to the next seven-bit address, starting at 88; for example, slot 2
            // gives 90.
            get { return (byte)(88 + slotIndex); }
        }

        /// <summary>
        /// Accepts sensor visitor.
        /// </summary>
        /// <param name="visitor">Visitor instance.</param>
        /// <returns>Ongoing operation.</returns>
        public Task Accept(ISensorVisitor visitor)
        {
            var communicationData = new DeviceCommunicationData(
                this.DeviceInstance,
                DramPathTokenParser.Instance.CreateToken(DramSensorType.DeviceName),
                ByteDataSerializer.ConvertToBytes(string.Format("{0} {1}", manufacturer, partNumber)));

            visitor.Visit(new DeviceCommunicationData[] { communicationData });

            return CompletedTask.Empty;
        }

        /// <summary>
        /// Sets the led.
        /// </summary>
        /// <param name="brightness">The brightness.</param>
        /// <param name="mode">The mode.</param>
        public void SetLed(byte brightness, DramLedMode mode)
        {
            if (mode == DramLedMode.Static)
            {
                // This uses the same inverted 0 to 63 scale as the real single-LED device.
                this.WriteSMBus(brightnessRegister, this.ConvertBrightness(brightness));
            }
            else
            {
                // Pulse modes write the fixed value 10 to both slope and plateau in place of
                // caller values; the writes go nowhere because WriteSMBus is empty.
                this.WriteSMBus(slopeIntervalRegister, 10);
                this.WriteSMBus(platoIntervalRegister, 10);
            }
        }

        /// <summary>
        /// Writes the bus.
        /// </summary>
        /// <param name="register">The register.</param>
        /// <param name="value">The value.</param>
        private void WriteSMBus(byte register, byte value)
        {
        }

        /// <summary>
        /// Convert user brightness percentage to ds1412a register value.
        /// </summary>
        /// <param name="input">Input percentage.</param>
        /// <returns>Register value of brightness.</returns>
        private byte ConvertBrightness(int input)
        {
            // 100 percent gives 0, 0 percent gives 63, and 50 gives 31 after truncation; an input
            // above 100 goes negative before the byte cast.
            return (byte)(((100 - input) / 100d) * 63);
        }
    }
}
