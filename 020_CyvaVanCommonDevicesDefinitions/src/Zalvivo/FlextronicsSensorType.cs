/*
 * Flextronics readings in blank-line groups: identity, input, output, fan, 12 V and single-rail
 * compatibility. Values run implicitly from 0 (DeviceModel) to 19 (SingleRailCompatible); the
 * blank lines do not affect the numbering.
 */
namespace CyvaVan.Common.DevicesDefinitions.Zalvivo
{
    public enum FlextronicsSensorType
    {
        DeviceModel,
        FirmwareVersion,

        Temperature,
        CurrentIn,
        VoltageIn,
        PowerIn,

        PowerOutTotal,
        CurrentOut,
        VoltageOut,
        UnderVoltageFaultLimitOut,
        OverVoltageFaultLimitOut,
        PowerOut,

        FanMode,
        FanPower,
        FanSpeed,

        Current12V,
        Power12V,
        Output12VOverCurrentPotectionEnabled,
        Output12VOverCurrentLimit,

        SingleRailCompatible,
    }
}
