/*
 * Two internal states for settings caching: pre-caching or comparing.
 */
namespace CyvaVan.Module.AsetekCooler.AsetekPro.Settings
{
    enum SettingsCacheState
    {
        PreCaching,
        Comparing
    }
}
