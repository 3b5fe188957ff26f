/*
 * Six profile types; Custom is zero and so is the default value.
 */
namespace CyvaVan.Common.Shared.Settings
{
    public enum ProfileType
    {
        Custom,
        Quiet,
        Balanced,
        Performance,
        ManageProfiles,
        Root,
    }
}
