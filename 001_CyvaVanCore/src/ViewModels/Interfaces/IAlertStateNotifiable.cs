/*
 * Pairs a settable alert enable flag with a settable RgbColor used for alert state.
 */
using CyvaVan.Common.Shared.Settings;

namespace CyvaVan.Core.ViewModels.Interfaces
{
    public interface IAlertStateNotifiable
    {
        bool IsAlertStateEnabled { get; set; }

        RgbColor AlertStateColor { get; set; }
    }
}
