namespace CyvaVan.Common.Shared.Communication
{
    /// <summary>
    /// Holds the fixed local address and port the service listens on, so client and service agree
    /// on one URL.
    /// </summary>
    public class CommunicationDefinitions
    {
        public const string DefaultAddress = "localhost";
        public const int DefaultPort = 10801;
        public static string ServiceUrl
        {
            get
            {
                int port = CommunicationDefinitions.DefaultPort;
                var url = string.Format("http://{0}:{1}/", CommunicationDefinitions.DefaultAddress,port);
                return url;
            }
        }
    }
}
