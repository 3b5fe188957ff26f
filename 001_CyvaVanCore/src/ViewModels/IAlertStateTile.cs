/*
 * Declares one readable and writable flag for whether a tile is in alert state.
 */
namespace CyvaVan.Core.ViewModels
{
    public interface IAlertStateTile
    {
		bool IsInAlertState { get; set; }
	}
}
