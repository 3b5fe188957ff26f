/*
 * Three DRAM LED modes; an unset value is Default, the zero member.
 */
namespace CyvaVan.Common.Shared.Settings.Led
{
    public enum DramLedMode
    {
        Default,
        Static,
        Pulse,
    }
}
