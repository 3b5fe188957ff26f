namespace CyvaVan.Core.ViewModels.Interfaces
{
	/// <summary>
	/// Provides method for getting unique identifier.
	/// </summary>
	public interface IUniqueObject
	{
		/// <summary>
		/// Getter for unique identifier.
		/// </summary>
		UniqueIdentifier GetUniqueIdentifier();
	}
}
