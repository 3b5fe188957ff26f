namespace CyvaVan.Common.Connection
{
    /// <summary>
    /// Receives the text of every message a pipe connection reads or writes.
    /// </summary>
    public interface IConnectionLogger
    {
        void LogReceived(string message);

        void LogSent(string message);
    }
}
