/*
 * Base for pump settings; each subclass supplies the settings applied during an alert.
 */
using CyvaVan.DeviceCache.Items.Values;

namespace CyvaVan.DeviceCache.Items.Settings.Pump
{

    public abstract class BasePumpSettings : BaseSettings
    {
        protected BasePumpSettings()
        {
        }

        internal abstract BaseSettings GetAlertSettings();
    }
}
