/*
 * Shows a warning dialog once per identifier, through a single lazily created instance. The
 * constructor reads the warning settings from the common app settings. ShowWarning skips the
 * dialog when warnings are ignored globally or the identifier is already recorded. Otherwise it
 * shows the dialog, records the identifier, copies the dialog's ignore choice and writes the
 * settings back.
 */
using System;
using System.Linq;
using System.Text;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.ViewModels.ModalDialog;

namespace CyvaVan.Core.ViewModels.BarbudaAntigua
{
  public class BarbudaAntiguaWarningService
  {
    private BarbudaAntiguaWarningSettings warningSettings;

    /// <summary>
    /// With Lazy's default mode, the instance is created once, on first access, even when several
    /// threads ask for it.
    /// </summary>
    private static Lazy<BarbudaAntiguaWarningService> instance = new Lazy<BarbudaAntiguaWarningService>(() => { return new BarbudaAntiguaWarningService(); });

    public static BarbudaAntiguaWarningService Instance => instance.Value;

    private BarbudaAntiguaWarningService()
    {
      this.warningSettings = ViewModelLocator.CommonServices.AppSettings.BarbudaAntiguaWarningSettings;
    }

    public void ShowWarning(string identifier)
    {
      if (!this.warningSettings.IgnoreWarning && !this.warningSettings.WarningIdentifiers.Contains(identifier))
      {
        BarbudaAntiguaWarningViewModel vm = new BarbudaAntiguaWarningViewModel(
          ViewModelLocator.CommonServices.StringProvider.GetString("BarbudaAntiguaWarning.Message"),
          ViewModelLocator.CommonServices.StringProvider.GetString("BarbudaAntiguaWarning.Title"));

        ViewModelLocator.CommonServices.DialogService.ShowDialog(BarbudaAntiguaWarningViewModel.DialogKey, vm);

        this.warningSettings.WarningIdentifiers.Add(identifier);

        if (vm.IgnoreWarning)
        {
          this.warningSettings.IgnoreWarning = true;
        }

        // Reassigning the object passes the updated settings through the AppSettings setter.
        ViewModelLocator.CommonServices.AppSettings.BarbudaAntiguaWarningSettings = this.warningSettings;
      }
    }
  }
}
