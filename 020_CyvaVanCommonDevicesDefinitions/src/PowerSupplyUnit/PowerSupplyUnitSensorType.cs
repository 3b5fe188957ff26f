/*
 * Fifteen reading kinds numbered implicitly from zero. OverTemperatureFaultLimit is zero, so an
 * unset value reads as that limit, and OutputPower is last at 14.
 */
namespace CyvaVan.Common.DevicesDefinitions.PowerSupplyUnit
{
    public enum PowerSupplyUnitSensorType
    {
        OverTemperatureFaultLimit,
        InputVoltage,
        PowerOutTotal,
        Temperature,
        FanSpeed,
        FanPower,
        ManufacturersID,
        ManufacturersModel,
        OCPMode,
        OutputVoltageOverVoltageFaultLimit,
        OutputVoltageUnderVoltageFaultLimit,
        OutputCurrentOverCurrentFaultLimit,
        OutputVoltage,
        OutputCurrent,
        OutputPower
    }
}
