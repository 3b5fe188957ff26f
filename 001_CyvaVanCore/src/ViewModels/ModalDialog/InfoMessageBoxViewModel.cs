/*
 * Holds the title and message text for a plain information dialog shown under the static
 * DialogKey, which subclasses may hide with their own key.
 */
namespace CyvaVan.Core.ViewModels.ModalDialog
{
    using GalaSoft.MvvmLight;

    public class InfoMessageBoxViewModel : ViewModelBase
    {
        public static string DialogKey
        {
            get
            {
                return "InfoMessageBox";
            }
        }

        public InfoMessageBoxViewModel(string message, string title)
        {
            this.Title = title;
            this.Message = message;
        }

        public string Title { get; private set; }

        public string Message { get; private set; }
    }
}
