namespace CyvaVan.Core.ViewModels.Interfaces
{
    /// <summary>
    /// Allows intercepting canceling viewmodel
    /// </summary>
    public interface ICancelConfirmation
    {
        /// <summary>
        /// Checks if viewmodel cancelling is confirmed
        /// </summary>
        /// <returns>Confirmation status</returns>
        bool CancelConfirmed();
    }
}
