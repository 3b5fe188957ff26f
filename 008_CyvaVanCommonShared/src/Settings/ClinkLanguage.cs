/*
 * Seven languages a setting of this type can name; English is zero.
 */
namespace CyvaVan.Common.Shared.Settings
{
    public enum ClinkLanguage
    {
        English,
        Chinese,
        French,
        German,
        Italian,
        Russian,
        Spanish,
    }
}
