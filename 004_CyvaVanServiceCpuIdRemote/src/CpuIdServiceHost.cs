/*
 * Creates the service object, hosts that one instance in a WCF ServiceHost, and opens it; any
 * failure is printed and rethrown to the caller. Dispose shuts the host down in a way that depends
 * on its state.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;

namespace CyvaVan.Service.CpuIdRemote
{
    internal class CpuIdServiceHost : IDisposable
    {
        private ServiceHost wcfHost;
        private CpuIdRemoteService service;

        public ServiceHost Host
        {
            get
            {
                return wcfHost;
            }

            set
            {
                wcfHost = value;
            }
        }

        public CpuIdRemoteService Service
        {
            get
            {
                return service;
            }

            set
            {
                service = value;
            }
        }

        /// <summary>
        /// If the host has no base address, FirstOrDefault returns null and ToString throws.
        /// </summary>
        public string Address
        {
            get
            {
                return wcfHost.BaseAddresses.FirstOrDefault().ToString();
            }
        }

        public CpuIdServiceHost(bool disableHddMonitoring, ManualResetEvent cancelEvent)
        {
            try
            {
                Service = new CpuIdRemoteService(disableHddMonitoring, cancelEvent);
                // Hosting an existing instance requires InstanceContextMode.Single, which the
                // service declares.
                wcfHost = new ServiceHost(Service);
                wcfHost.Open();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                throw;
            }
        }

        public void Dispose()
        {
            try
            {
                using (wcfHost)
                {
                    if (wcfHost.State == CommunicationState.Opened)
                    {
                        // Starts an asynchronous close without waiting for it or registering a
                        // callback.
                        wcfHost.BeginClose(null, null);
                    }
                    else if (wcfHost.State == CommunicationState.Faulted)
                    {
                        // A faulted host cannot close gracefully, so it is aborted.
                        wcfHost.Abort();
                    }
                    // After this, a second Dispose fails on the null field, and the exception is
                    // caught and printed.
                    wcfHost = null;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }
    }
}
