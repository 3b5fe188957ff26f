/*
 * Exposes a fixed service name through a read-only static property backed by a private field that
 * the class never assigns again.
 */
namespace CyvaVan.Common.Shared.Communication
{
    public static class ServiceDefinitions
    {
        private static string serviceName = "CLink4Service";

        /// <summary>
        /// Name of the cLink4 service.
        /// </summary>
        public static string ServiceName
        {
            get
            {
                return serviceName;
            }
        }
    }
}
