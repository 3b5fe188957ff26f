/*
 * Memberless type that fills index 24 of TilesOrderDefinitions' device list.
 */
namespace CyvaVan.Core.ViewModels
{
	public class DummyReservationObject
	{
		public DummyReservationObject() { }
	}
}
