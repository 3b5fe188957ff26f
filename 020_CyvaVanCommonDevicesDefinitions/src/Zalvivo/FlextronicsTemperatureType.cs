/*
 * Temperature sensor indexes with explicit values 0, 1 and 2.
 */
namespace CyvaVan.Common.DevicesDefinitions.Zalvivo
{
    public enum FlextronicsTemperatureType
    {
        SecondaySideThermal = 0x00,
        SecondarySideAmbient = 0x01,
        PrimarySideThermal = 0x02
    }
}
