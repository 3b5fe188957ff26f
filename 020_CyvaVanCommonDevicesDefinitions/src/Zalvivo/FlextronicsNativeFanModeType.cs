/*
 * Two native fan modes: Normal is 0, Manual is 1.
 */
namespace CyvaVan.Common.DevicesDefinitions.Zalvivo
{
    public enum FlextronicsNativeFanModeType
    {
        Normal,
        Manual
    }
}
