/*
 * Lists scopes for copying a sensor configuration. None is zero and the default value.
 */
namespace CyvaVan.Core.ViewModels.Sensors
{
    public enum CopyConfigurationMode
    {
        None,
        CustomProfiles,
        AllProfiles
    }
}
