using System.Collections.ObjectModel;

namespace CyvaVan.Core.ViewModels.CpuId.Tiles
{
    /// <summary>
    /// Interface that represents tile showing cpu's components.
    /// Contract introduced to allow displaying components in two different views.
    /// </summary>
    public interface ICpuIdTileViewModel
    {
        /// <summary>
        /// Getter for list of cpu's components.
        /// </summary>
        ObservableCollection<CpuIdUnitViewModel> Components { get; }
    }
}
