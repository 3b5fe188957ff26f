namespace CyvaVan.Module.Dram
{

    /// <summary>
    /// Represents motherboard info class.
    /// </summary>
    internal class MotherboardInfo
    {
        /// <summary>
        /// Cpu manufacturer mask.
        /// </summary>
        private const uint CpuManufacturerMask = 0xff000000;

        /// <summary>
        /// The processor name ID.
        /// </summary>
        private readonly uint processorNameID;

        /// <summary>
        /// Initializes a new instance of the <see cref="MotherboardInfo"/> class.
        /// </summary>
        /// <param name="chipset">The chipset.</param>
        /// <param name="processorNameID">The processor name ID.</param>
        internal MotherboardInfo(MotherboardChipset chipset, uint processorNameID)
        {
            this.Chipset = chipset;

            this.processorNameID = processorNameID;
        }

        /// <summary>
        /// Gets the chipset.
        /// </summary>
        /// <value>
        /// The chipset.
        /// </value>
        public MotherboardChipset Chipset { get; private set; }

        /// <summary>
        /// Gets the cpu manufacturer.
        /// </summary>
        /// <value>
        /// The cpu manufacturer.
        /// </value>
        public CpuManufacturer CpuManufacturer
        {
            get
            {
                // Only the top byte of the ID is kept and the low 24 bits are cleared; for
                // example, 0x12345678 becomes 0x12000000, and this masked value must match a
                // CpuManufacturer member.
                return (CpuManufacturer)(this.processorNameID & MotherboardInfo.CpuManufacturerMask);
            }
        }
    }
}
