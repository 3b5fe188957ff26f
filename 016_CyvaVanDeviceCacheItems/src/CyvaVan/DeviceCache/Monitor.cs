/*
 * Declares an empty Monitor class whose only member is a parameterless constructor.
 */
namespace CyvaVan.DeviceCache
{
    public class Monitor
    {
        public Monitor() { }
    }
}
