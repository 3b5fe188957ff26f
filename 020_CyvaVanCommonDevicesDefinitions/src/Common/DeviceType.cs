/*
 * Lists the device kinds, with NotSupported first at zero, which is also the value of an unset
 * field. Many kinds come as a main entry followed by matching Bootloader and sometimes Led
 * entries, for example Barbuda, BarbudaBootloader and BarbudaLed. The values are implicit, so
 * inserting a member renumbers every later one and changes any number already stored or compared.
 */
namespace CyvaVan.Common.DevicesDefinitions.Common
{
    public enum DeviceType
    {
        NotSupported,
        FlextronicsPSU,
        AsetekCooler,
        PowerSupply,
        CpuId,
        Coolit,
        IxsavoPSU,
        AsetekCoolerV2,
        Barbuda,
        BarbudaBootloader,
        BarbudaLed,
        Antigua,
        AntiguaBootloader,
        DramLed,
        Dram,
        DramTimings,
        DisplayAdapter,
        Jotun,
        JotunBootloader,
        JotunLed,
        AsetekCoolerPro,
        Revenant,
        RevenantBootloader,
        RevenantLed,
        SpecOmega,
        SpecOmegaBootloader,
        Kauai,
        KauaiBootloader,
        Borealis,
        BorealisBootloader,
        Snark,
        SnarkBootloader,
        Surtur,
        SurturBootloader,
        SurturLed,
        Crystal,
        CrystalBootloader,
        CrystalLed,
        CueDevice,
        PlatinumCooler,
        CujoCooler,
        Lightsabers,
        LightsabersBootloader
    }
}
