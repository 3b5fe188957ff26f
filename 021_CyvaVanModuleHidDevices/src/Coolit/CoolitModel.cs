namespace CyvaVan.Module.HidDevices.Coolit
{
    /// <summary>
    /// Coolit models by the id byte the device reports, which is also the last byte of the
    /// product id the service gives it ("0c04" followed by the id, e.g. "0c043c").
    /// </summary>
    public enum CoolitModel : byte
    {
        CoolingNode8 = 0x38,
        H80i = 0x3B,
        H100i = 0x3C,
        Whiptail = 0x3D,
        H80i_V2 = 0x43,
        H100i_V2 = 0x44,
        CoolingNode16 = 0x45,
        CoolingNode32 = 0x46,
        EliteAcPump = 0x47,
        EliteAcPumpH80i = 0x48,
        EliteAcPumpH100 = 0x49,
        EliteAcPumpH100i = 0x4A,
        EliteAcPumpH115 = 0x4B,
        EliteAcPumpH115i = 0x4C,
        EliteAcPumpH150i = 0x4D
    }
}
