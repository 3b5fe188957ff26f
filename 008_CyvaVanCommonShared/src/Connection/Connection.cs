using System;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace CyvaVan.Common.Connection
{
    /// <summary>
    /// One end of a pipe in byte mode. Each message is framed as a 4-byte little-endian length
    /// followed by that many bytes of UTF-8 text, so a message may span several lines.
    /// </summary>
    public class Connection : IDisposable
    {
        #region Fields

        private readonly PipeStream stream;

        private readonly IConnectionLogger logger;

        private readonly object writeLocker = new object();

        private bool disposed;

        #endregion

        #region Constructors

        public Connection(PipeStream stream, IConnectionLogger logger)
        {
            this.stream = stream;
            this.logger = logger;
        }

        #endregion

        #region Properties

        public bool IsConnected => !disposed && stream.IsConnected;

        #endregion

        #region Public methods

        public void Send(string data)
        {
            var payload = Encoding.UTF8.GetBytes(data);
            var frame = new byte[4 + payload.Length];
            BitConverter.GetBytes(payload.Length).CopyTo(frame, 0);
            payload.CopyTo(frame, 4);

            // One write per frame under the lock, so replies and broadcasts from several threads
            // never interleave.
            lock (writeLocker)
            {
                stream.Write(frame, 0, frame.Length);
                stream.Flush();
            }

            logger?.LogSent(data);
        }

        /// <summary>
        /// Blocks until a whole message has arrived; returns null once the other end has closed.
        /// </summary>
        public string Receive()
        {
            var header = ReadExactly(4);
            if (header == null)
            {
                return null;
            }

            var payload = ReadExactly(BitConverter.ToInt32(header, 0));
            if (payload == null)
            {
                return null;
            }

            var data = Encoding.UTF8.GetString(payload);
            logger?.LogReceived(data);
            return data;
        }

        public void Dispose()
        {
            disposed = true;
            stream.Dispose();
        }

        #endregion

        #region Private methods

        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            var offset = 0;
            while (offset < count)
            {
                var read = stream.Read(buffer, offset, count - offset);
                if (read == 0)
                {
                    return null;
                }

                offset += read;
            }

            return buffer;
        }

        #endregion
    }
}
