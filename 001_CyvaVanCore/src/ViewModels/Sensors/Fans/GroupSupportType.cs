/*
 * Lists levels of group support. NotAvailable is zero and so the default value.
 */
namespace CyvaVan.Core.ViewModels.Sensors.Fans
{
    public enum GroupSupportType
    {
        NotAvailable,
        ReadOnly,
        ReadWrite
    }
}
