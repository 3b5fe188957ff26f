using CyvaVan.Core.ViewModels.Interfaces;

namespace CyvaVan.Core.ViewModels.PSU
{
    /// <summary>
    /// Interface of tile model for UI
    /// </summary>
    public interface IPSUTileViewModel : System.IComparable<IPSUTileViewModel>, IUniqueObject
    {
        /// <summary>
        /// Name of the tile
        /// </summary>
        string NameKey { get; }
    }
}
