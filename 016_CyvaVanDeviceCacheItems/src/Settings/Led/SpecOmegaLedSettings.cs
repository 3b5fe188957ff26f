/*
 * LED settings class that adds nothing to ProDeviceLedSettings.
 */
namespace CyvaVan.DeviceCache.Items.Settings.Led
{
    [System.Serializable]
    public class SpecOmegaLedSettings : ProDeviceLedSettings
    {
        public SpecOmegaLedSettings()
        {
        }
    }
}
