using System.Threading.Tasks;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;

namespace CyvaVan.Common.Shared.Communication
{
    /// <summary>
    /// A component whose LEDs the devices monitor can set to one colour at once.
    /// </summary>
    public interface IControlLedComponent
    {
        Task SetAllLeds(IReadableSettings settings, RgbColor color);
    }
}
