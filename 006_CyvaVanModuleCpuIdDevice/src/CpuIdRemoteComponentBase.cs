/*
 * Wraps the inherited visit so that communication errors become a failure notification instead of
 * propagating. Subclasses react through the success and failure hooks.
 */
using System;
using System.ServiceModel;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Module.Common.CpuIdRemote;

namespace CyvaVan.Module.CpuIdDevice
{
    public abstract class CpuIdRemoteComponentBase : CpuIdComponent
    {
        protected override void VisitSystemInfo(ISensorVisitor visitor)
        {
            try
            {
                base.VisitSystemInfo(visitor);
                // The success hook runs only after the whole visit has finished without throwing.
                OnVisitSuccess();
            }
            catch (Exception ex)
            {
                // Only these four exception types count as a failed visit. Any other exception is
                // rethrown unchanged, and neither hook runs.
                if (ex is CommunicationException || ex is EntryPointNotFoundException || ex is InvalidOperationException || ex is TimeoutException)
                {
                    Console.WriteLine("CpuIdComponent: {0}", CpuIdRemoteClient.ConnectionFailedMessage);
                    OnVisitFailure();
                }
                else
                {
                    throw;
                }
            }
        }

        protected abstract void OnVisitSuccess();

        protected abstract void OnVisitFailure();
    }
}
