namespace CyvaVan.DeviceCache.Items.Settings.Led
{
    /// <summary>
    /// SettingsCache calls IsRelated on stored entries and removes those that match before storing
    /// the new setting.
    /// </summary>
    public interface ISettingsRelated
    {
        bool IsRelated(BaseSettings settings);
    }
}
