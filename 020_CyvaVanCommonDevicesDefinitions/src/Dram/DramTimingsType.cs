/*
 * Six memory timing parameters, numbered implicitly from DramFrequency at zero.
 */
namespace CyvaVan.Common.DevicesDefinitions.Dram
{
    public enum DramTimingsType
    {
        DramFrequency,
        CasLatency,
        RasToCasDelay,
        RasPrecharge,
        CycleTime,
        CommandRate
    }
}
