namespace CyvaVan.Common.Connection
{
    /// <summary>
    /// One whole message read from a client, with the connection to answer on.
    /// </summary>
    public class Message
    {
        public Message(Connection connection, string data)
        {
            Connection = connection;
            Data = data;
        }

        public Connection Connection { get; }

        public string Data { get; }
    }
}
