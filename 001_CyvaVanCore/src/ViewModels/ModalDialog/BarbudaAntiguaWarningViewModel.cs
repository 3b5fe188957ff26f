/*
 * Info message box variant that adds a settable IgnoreWarning flag.
 */
namespace CyvaVan.Core.ViewModels.ModalDialog
{
    public class BarbudaAntiguaWarningViewModel : InfoMessageBoxViewModel
    {
        /// <summary>
        /// Hides the base DialogKey, so code using this type gets its own key.
        /// </summary>
        public static new string DialogKey
        {
            get
            {
                return "BarbudaAntiguaWarning";
            }
        }

        public BarbudaAntiguaWarningViewModel(string message, string title)
            : base(message, title)
        {
        }

        public bool IgnoreWarning { get; set; }
    }
}
