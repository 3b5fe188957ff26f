namespace CyvaVan.Common.Shared.Settings
{
    /// <summary>
    /// The unit temperatures are shown and entered in (ClinkSettings.IsInCelcius).
    /// </summary>
    public enum TemperatureType
    {
        Celsius,
        Fahrenheit
    }
}
