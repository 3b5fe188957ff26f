/*
 * Counts consecutive failed visits and asks the provider to rerun the remote service once ten have
 * accumulated. A successful visit clears the count.
 */
using CyvaVan.Module.Common;

namespace CyvaVan.Module.CpuIdDevice
{
    public class CpuIdRemoteComponent : CpuIdRemoteComponentBase
    {
        private const long RetriesBeforeRerun = 10;
        private long CommunicationExceptionCounter;

        protected override void OnVisitSuccess()
        {
            CommunicationExceptionCounter = 0;
        }

        protected override void OnVisitFailure()
        {
            CommunicationExceptionCounter++;
            TryRerunService();
        }

        private void TryRerunService()
        {
            if (CommunicationExceptionCounter >= RetriesBeforeRerun)
            {
                // The count is reset before the rerun, so the next rerun needs another ten
                // consecutive failures.
                CommunicationExceptionCounter = 0;
                CpuIdRemoteProvider.RunRemoteService();
            }
        }
    }
}
