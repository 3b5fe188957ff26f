using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using CyvaVan.Common;
using CyvaVan.Common.Connection;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;
using Newtonsoft.Json;

namespace CyvaVan.Module.DisplayAdapter
{
    /// <summary>
    /// The service's side of the display adapter helper program: asks its pipe for the GPU data
    /// on every pass and hands it to the visitor. Starts the helper when its pipe is not there,
    /// and releases it when disposed.
    /// </summary>
    public class DisplayAdapterExternalComponent : IClientSpecificDevicesComponent, IDisposable
    {
        #region Consts

        public const string PipeName = "CLinkPipeService.DisplayAdapter";

        public const string ProcessFileName = "CyvaVan.Service.DisplayAdapter.exe";

        private const string GetDataMessage = "get-data";

        private const string ReleaseMessage = "release";

        private static readonly TimeSpan RequestTimeout = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// The helper needs a moment to open its pipe; it is not started again before this.
        /// </summary>
        private static readonly TimeSpan RestartInterval = TimeSpan.FromSeconds(30);

        #endregion

        #region Fields

        private readonly object locker = new object();

        private Connection connection;

        private DateTime lastStart = DateTime.MinValue;

        #endregion

        #region Public methods

        public async Task Accept(ISensorVisitor visitor)
        {
            var current = GetConnection();
            if (current == null)
            {
                return;
            }

            var reply = Task.Run(() =>
            {
                current.Send(GetDataMessage);
                return current.Receive();
            });

            // A helper that does not answer in time is dropped; the next pass connects again.
            if (await Task.WhenAny(reply, Task.Delay(RequestTimeout)) != reply || reply.IsFaulted || reply.Result == null)
            {
                Disconnect(current);
                return;
            }

            var data = JsonConvert.DeserializeObject<DeviceCommunicationData[]>(reply.Result);
            visitor.Visit(data);
        }

        public void Dispose()
        {
            lock (locker)
            {
                if (connection == null)
                {
                    return;
                }

                try
                {
                    connection.Send(ReleaseMessage);
                }
                catch (IOException)
                {
                    // The helper is gone already.
                }

                connection.Dispose();
                connection = null;
            }
        }

        #endregion

        #region Private methods

        private Connection GetConnection()
        {
            lock (locker)
            {
                if (connection != null && connection.IsConnected)
                {
                    return connection;
                }

                var stream = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut);
                try
                {
                    stream.Connect((int)RequestTimeout.TotalMilliseconds);
                }
                catch (Exception ex) when (ex is TimeoutException || ex is IOException)
                {
                    stream.Dispose();
                    StartHelper();
                    return null;
                }

                connection = new Connection(stream, null);
                return connection;
            }
        }

        private void Disconnect(Connection current)
        {
            lock (locker)
            {
                current.Dispose();
                if (connection == current)
                {
                    connection = null;
                }
            }
        }

        private void StartHelper()
        {
            if (DateTime.Now - lastStart < RestartInterval)
            {
                return;
            }

            lastStart = DateTime.Now;
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ProcessFileName);
            if (File.Exists(path))
            {
                // The helper runs in the user's session, where the display library can be reached.
                ApplicationLoader.StartProcessAndBypassUAC(string.Format("\"{0}\"", path));
            }
        }

        #endregion
    }
}
