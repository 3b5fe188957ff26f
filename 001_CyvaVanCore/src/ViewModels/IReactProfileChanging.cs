namespace CyvaVan.Core.ViewModels
{
    /// <summary>
    /// This interface is used as an communication for profile changes.
    /// </summary>
    public interface IReactProfileChanging
    {
        /// <summary>
        /// Receives the identifier of the newly selected profile.
        /// </summary>
        void OnProfileChange(string s);
    }
}
