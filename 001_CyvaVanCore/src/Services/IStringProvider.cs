namespace CyvaVan.Core.Services
{
	/// <summary>
	/// Resolves localized strings by key.
	/// </summary>
	public interface IStringProvider
	{
        /// <summary>
        /// Represents a provider for application labels and control contents
        /// </summary>
        /// <param name="key">String row identifier</param>
        /// <returns>Requested text corresponding current user culture</returns>
        string GetString(object key);
    }
}
