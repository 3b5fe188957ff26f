/*
 * Six controller kinds with implicit values, from Led at zero to DirectLed at five.
 */
namespace CyvaVan.Common.DevicesDefinitions.Dram
{
    public enum DramControllerType
    {
        Led,
        FirmwareUpdate,
        Sync,
        TriggerAction,
        TriggerVisualizer,
        DirectLed
    }
}
