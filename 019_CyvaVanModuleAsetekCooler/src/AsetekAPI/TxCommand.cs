/*
 * Byte command codes, 0x10 to 0x14 and 0x20 to 0x22, for the transmit side of the cooler API.
 */
namespace CyvaVan.Module.AsetekCooler.AsetekAPI
{
    enum TxCommand : byte
    {
        Runtime = 0x10,
        Profile = 0x11,
        Override = 0x12,
        PumpPwm = 0x13,
        Luid = 0x14,
        ReadOnlyRuntime = 0x20,
        StoreSettings = 0x21,
        ExternalTemperature = 0x22
    }
}
