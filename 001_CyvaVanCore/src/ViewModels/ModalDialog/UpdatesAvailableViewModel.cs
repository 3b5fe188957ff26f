/*
 * Backs the dialog that reports a newer version. The title comes from the string provider,
 * LatestVersion is read from the update service on each access, and the UpdateLink command hands
 * control to the service's OnUpdate.
 */
using System.Windows.Input;
using CyvaVan.Core.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace CyvaVan.Core.ViewModels.ModalDialog
{
    public class UpdatesAvailableViewModel : ViewModelBase
    {
        public const string DialogKey = "UpdatesAvailable";

        private readonly SoftwareUpdateService softwareUpdateService;

        public UpdatesAvailableViewModel(IAppCommonServices appServices, SoftwareUpdateService softwareUpdateService)
        {
            this.softwareUpdateService = softwareUpdateService;

            Title = appServices.StringProvider.GetString( "CheckUpdates.Title" );
            UpdateLink = new RelayCommand(this.OnUpdateLink);
        }

        public string Title { get; private set; }

        public string LatestVersion
        {
            // Calls ToString on the service's version on every read.
            get { return this.softwareUpdateService.LatestVersion.ToString(); }
        }

        public ICommand UpdateLink { get; private set; }

        private void OnUpdateLink()
        {
            this.softwareUpdateService.OnUpdate();
        }
    }
}
