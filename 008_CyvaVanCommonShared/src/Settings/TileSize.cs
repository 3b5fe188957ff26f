/*
 * Three tile sizes; Small is zero and so is the default.
 */
namespace CyvaVan.Common.Shared.Settings
{
    public enum TileSize
    {
        Small,
        Medium,
        Large,
    }
}
