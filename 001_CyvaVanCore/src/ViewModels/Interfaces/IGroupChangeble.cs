using System;

using CyvaVan.Core.ViewModels.Sensors;

// Groups support
namespace CyvaVan.Core.ViewModels.Interfaces
{
    /// <summary>
    /// Signals when view model want to change group
    /// </summary>
    public interface IGroupChangeble
    {
        /// <summary>
        /// Attaches to group change observable
        /// </summary>
        IObservable<ISensorViewModel> GroupChange { get; }
    }
}
