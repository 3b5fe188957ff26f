/*
 * Backs a reset tile: it shows an alert flag and offers one command that asks the alert service to
 * return to the normal state.
 */
using CyvaVan.Core.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace CyvaVan.Core.ViewModels
{
    public class AlertStateResetTileViewModel : ViewModelBase
    {
        private readonly AlertStateService alertService;
        private bool isAlerStateOn;

        public AlertStateResetTileViewModel(AlertStateService service)
        {
            this.alertService = service;
            this.ResetCommand = new RelayCommand(this.OnReset);
        }

        public bool IsAlertStateOn
        {
            get { return this.isAlerStateOn; }
            // Set raises PropertyChanged only when the value differs. Nothing in this class
            // assigns it, so the value comes from outside.
            set { this.Set(ref this.isAlerStateOn, value); }
        }

        public RelayCommand ResetCommand { get; private set; }

        private void OnReset()
        {
            // The tile does not clear IsAlertStateOn itself. The flag changes only when its owner
            // assigns it again.
            this.alertService.RestoreNormalState(true);
        }
    }
}
