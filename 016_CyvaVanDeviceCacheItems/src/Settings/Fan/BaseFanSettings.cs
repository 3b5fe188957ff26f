/*
 * Fan settings base whose subclasses must also supply GetAlertSettings.
 */
namespace CyvaVan.DeviceCache.Items.Settings.Fan
{
    public abstract class BaseFanSettings : BaseSettings
    {
        internal abstract BaseSettings GetAlertSettings();
    }
}
