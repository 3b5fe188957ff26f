/*
 * Declares a read-only instance-exists flag alongside parameterless UseInstance and
 * ReleaseInstance methods.
 */
namespace CyvaVan.Core.ViewModels.ModalDialog
{
    public interface IOnlyMessageInstance
    {
        bool IsInstanceExists { get; }

        void UseInstance();

        void ReleaseInstance();
    }
}
