namespace CyvaVan.Core.ViewModels.Interfaces
{
    /// <summary>
    /// Storable in settings
    /// Mark viewmodels as ICanStoreSettings to let the system handle
    /// storing settings. Especially usefull in plugin system.
    /// </summary>
    public interface ICanStoreSettings
    {
        /// <summary>
        /// Indicates that viewmodel state should be stored in settings
        /// </summary>
        void StoreSettings();
    }
}
