/*
 * Five skins; Dark is zero and so is the default value.
 */
namespace CyvaVan.Common.Shared.Settings
{
    public enum Skin
    {
        Dark,
        Light1,
        Light2,
        PlainDark,
        PlainLight,
    }
}
