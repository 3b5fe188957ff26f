/*
 * Holds a title and a message key, not message text, for a cancel confirmation dialog that is
 * shown under the constant DialogKey.
 */
namespace CyvaVan.Core.ViewModels.ModalDialog
{
    using GalaSoft.MvvmLight;

    public class CancelMessageBoxViewModel : ViewModelBase
    {
        public const string DialogKey = "CancelMessageBoxViewModel";

        public CancelMessageBoxViewModel(string messageKey, string title)
        {
            this.Title = title;
            this.MessageKey = messageKey;
        }

        public string Title { get; private set; }

        public string MessageKey { get; private set; }
    }
}
