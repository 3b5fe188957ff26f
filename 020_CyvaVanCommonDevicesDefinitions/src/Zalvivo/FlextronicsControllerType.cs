/*
 * Flextronics controllable settings, numbered implicitly from FanMode 0 to OCPMode 4.
 */
namespace CyvaVan.Common.DevicesDefinitions.Zalvivo
{
    public enum FlextronicsControllerType
    {
        FanMode,
        FanPower,
        Output12VOverCurrentPotectionEnabled,
        Output12VOverCurrentLimit,
        OCPMode
    }
}
