/*
 * Backs the prompt that asks whether to update. Yes starts the update through the software update
 * service, and Never stores the opt-out on the service.
 */
using System.Windows;
using System.Windows.Input;
using CyvaVan.Core.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace CyvaVan.Core.ViewModels.ModalDialog
{
    public class CheckUpdateViewModel : ViewModelBase
    {
        #region Fields
        private readonly SoftwareUpdateService softwareUpdateService;
        #endregion
        #region Constructor

        public CheckUpdateViewModel(IAppCommonServices services, SoftwareUpdateService softwareUpdateService)
        {
            this.softwareUpdateService = softwareUpdateService;

            Title = services.StringProvider.GetString("CheckUpdates.Title");

            // Neither command closes the dialog.
            Yes = new RelayCommand(OnUpdate);
            Never = new RelayCommand(OnNever);
        }

        #endregion

        #region Properties

        public string Title
        {
            get;
            set;
        }

        public ICommand Yes
        {
            get;
            private set;
        }

        public ICommand Never
        {
            get;
            private set;
        }

        #endregion

        #region Private
        private void OnUpdate()
        {
            softwareUpdateService.OnUpdate();
        }

        private void OnNever()
        {
            // Only sets the service flag; any later effect on update checks depends on how the
            // service reads it.
            softwareUpdateService.IsNeverCheckUpdates = true;
        }
        #endregion
    }
}
