namespace CyvaVan.Module.Dram
{
    /// <summary>
    /// An SMBus address of a memory-module LED controller: the bus controller, the slave address
    /// on it and the kind of controller found there.
    /// </summary>
    internal class DramAddress
    {
        internal DramAddress(byte controllerIndex, byte slotAddress, DramAddressLedType type)
        {
            this.ControllerIndex = controllerIndex;
            this.SlotAddress = slotAddress;
            this.Type = type;
        }

        public byte ControllerIndex { get; private set; }

        public byte SlotAddress { get; private set; }

        public DramAddressLedType Type { get; private set; }

        /// <summary>
        /// Controller and address in one sortable value, controller * 4096 + address, the form the
        /// chipset address tables use (4184 is address 0x58 on controller 1).
        /// </summary>
        public int Order
        {
            get { return (this.ControllerIndex << 12) + this.SlotAddress; }
        }
    }
}
