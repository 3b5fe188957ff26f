using System.Collections.Generic;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.ViewModels.ModalDialog;

namespace CyvaVan.Core.Services
{
    /// <summary>
    /// UI helper services for theme, startup registration, case images and application lifetime.
    /// </summary>
    public interface IUtilService
    {
        /// <summary>
        /// Manipulates the Runkey to add\remove the application to start with Windows
        /// </summary>
        /// <param name="value">Value to apply</param>
        void SetupApplicationRunAtStartup(bool value);

        /// <summary>
        /// Manipulates the Runkey to add\remove the application to start with Windows
        /// </summary>
        /// <returns>True if the application is started with Windows</returns>
        bool GetApplicationRunAtStartup();

        /// <summary>
        /// Applied at startup from ClinkSettings.TextColor.
        /// </summary>
        void ChangeTextColor(RgbColor color);

        void ChangeAccentColor(RgbColor color);

        /// <summary>
        /// Case images that ship with the application.
        /// </summary>
        IEnumerable<CaseImageViewModel> GetBuiltInCaseImages();

        IEnumerable<CaseImageViewModel> GetCustomCaseImages();

        /// <summary>
        /// Gracefully restarts the application. Can restart service as well
        /// </summary>
        /// <param name="restartService">Restart the service too</param>
        void RestartApplication(bool restartService = false);

        /// <summary>
        /// Closes the application
        /// </summary>
        void CloseApplication();

        /// <summary>
        /// Returns the path chosen by the user.
        /// </summary>
        string BrowseCaseImageDialog();

        /// <summary>
        /// Applied at startup after the text and accent colours.
        /// </summary>
        void ChangeSkin(Skin skin);
    }
}
