/*
 * Backs a text edit dialog that starts from the given text. Every edit re-runs the validation
 * predicate to enable or disable OK. Ok hands the text to the callback only if the predicate
 * accepts it.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace CyvaVan.Core.ViewModels.ModalDialog
{
    public class TextEditViewModel : ViewModelBase
    {
        private readonly Action<string> successCallback;
        private readonly Predicate<string> predicate;

        private readonly string baseText;
        private string dialogText;
        private bool okbtnEnabled;

        public TextEditViewModel(string text, Action<string> callback, Predicate<string> validationPredicate = null)
        {
            successCallback = callback;
            baseText = text;
            // With no predicate given, every string is accepted, so OK stays enabled.
            predicate = validationPredicate ?? (x => true);

            // Goes through the setter so that OkEnabled is computed for the initial text.
            DialogText = baseText;
            Title = string.Empty;
        }

        public string DialogText
        {
            get { return dialogText; }
            set
            {
                Set(() => DialogText, ref dialogText, value);
                OkEnabled = predicate(value);
            }
        }

        public string Title { get; set; }

        public bool OkEnabled
        {
            get { return okbtnEnabled; }
            set { Set(() => OkEnabled, ref okbtnEnabled, value); }
        }

        public void Ok()
        {
            // Checks the predicate again rather than relying on OkEnabled. Invalid text never
            // reaches the callback.
            if (predicate(DialogText))
                successCallback(DialogText);
        }
    }
}
