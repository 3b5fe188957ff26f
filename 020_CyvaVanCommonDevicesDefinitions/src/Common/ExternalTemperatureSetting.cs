/*
 * Three choices, with None at zero, then Led and Fan.
 */
namespace CyvaVan.Common.DevicesDefinitions.Common
{
    public enum ExternalTemperatureSetting
    {
        None,
        Led,
        Fan
    }
}
