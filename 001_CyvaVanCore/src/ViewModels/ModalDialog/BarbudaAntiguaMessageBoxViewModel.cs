/*
 * Message box whose flag is one static field shared by every instance, so UseInstance sets it for
 * all of them, ReleaseInstance clears it, and IsInstanceExists reads it.
 */
namespace CyvaVan.Core.ViewModels.ModalDialog
{
    public class BarbudaAntiguaMessageBoxViewModel : InfoMessageBoxViewModel, IOnlyMessageInstance
    {
        private static bool isInstanceExists;

        public BarbudaAntiguaMessageBoxViewModel(string message, string title)
            : base(message, title)
        {
        }

        public bool IsInstanceExists
        {
            get {
                return isInstanceExists;
            }
        }

        public void ReleaseInstance()
        {
            isInstanceExists = false;
        }

        public void UseInstance()
        {
            isInstanceExists = true;
        }
    }
}
