/*
 * Six sync delay values; None is zero and so is the default.
 */
namespace CyvaVan.Common.Shared.Settings.Led
{
    public enum DramLedSyncDelay
    {
        None,
        Short,
        Medium,
        Long,
        Disabled,
        Master,
    }
}
