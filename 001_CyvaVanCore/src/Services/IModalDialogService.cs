using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Core.Services
{
    /// <summary>
    /// Shows dialogs by page key, such as "Settings" or "About".
    /// </summary>
    public interface IModalDialogService
    {
        /// <summary>
        /// Can be awaited for the dialog result; MainWindowViewModel starts it without awaiting.
        /// </summary>
        Task<bool> ShowDialog(string pageKey, object parameter = null);

        /// <summary>
        /// Synchronous variant that returns the result directly.
        /// </summary>
        bool ShowDialogAnyway(string pageKey, object parameter = null);

        void ShowNotification(string messagekey);
        
        void ShowNotification(string messagekey, string title);

        /// <summary>
        /// Opens file dialog with certain filters. Path that was chosen is returned if user clicks OK, null otherwise.
        /// </summary>
        /// <param name="initPath">Initial path to file, directory it is in will be default</param>
        /// <returns>Chosen path or null</returns>
        string OpenFileDialog(string initPath = null);

        /// <summary>
        /// Opens a text edit dialog. Callback executed if user clicks 'Apply' and 'predicate' is satisfied. 
        /// </summary>
        /// <param name="callback">Callback to execute with provided string</param>
        /// <param name="baseText">Text to put in the edit box when opening</param>
        /// <param name="predicate">Some check for 'Apply' button to execute. Passed string will be checked with.</param>
        /// <param name="title">Title to set in the dialog. If not provided, default title will be taken</param>
        /// <returns>True, if user clicked on 'Apply'</returns>
        bool OpenTextEditDialog(System.Action<string> callback, string baseText = "", System.Predicate<string> predicate = null, string title = "");

        /// <summary>
        /// Closes modal layouts whose device matches the predicate.
        /// </summary>
        void CloseModalLayout(System.Predicate<DeviceInstance> predicate);
    }
}
