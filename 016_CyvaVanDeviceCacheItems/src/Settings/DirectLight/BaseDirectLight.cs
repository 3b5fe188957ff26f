// ReSharper disable once CheckNamespace
namespace CyvaVan.DeviceCache.Items.Settings.DirectLight
{
    /// <summary>
    /// Common base for per-device direct lighting frames.
    /// </summary>
    public class BaseDirectLight
    {
    }
}
