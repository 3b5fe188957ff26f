/*
 * Voltage pages with implicit values from Plus12V 0 to Plus5Vsb 4.
 */
namespace CyvaVan.Common.DevicesDefinitions.Zalvivo
{
    public enum FlextronicsPageType
    {
        Plus12V,
        Plus5V,
        Plus3Dot3V,
        Minus12V,
        Plus5Vsb,
    }
}
