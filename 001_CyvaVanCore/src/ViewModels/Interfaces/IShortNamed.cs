namespace CyvaVan.Core.ViewModels.Interfaces
{
    /// <summary>
    /// Handles shortened device hub names.
    /// </summary>
    public interface IShortNamed
    {
        /// <summary>
        /// Returns short version device name.
        /// </summary>
        string ShortName { get; set; }
    }
}
