using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

namespace CyvaVan.Common.Connection
{
    /// <summary>
    /// Named pipe server for any number of clients. Pipes run in byte mode (the only mode outside
    /// Windows) and messages are framed by <see cref="Connection"/>.
    /// </summary>
    public abstract class PipeServerBase
    {
        #region Fields

        private readonly IConnectionLogger logger;

        private readonly Subject<Message> onMessage = new Subject<Message>();

        private readonly List<Connection> connections = new List<Connection>();

        private CancellationTokenSource cancellationTokenSource;

        #endregion

        #region Constructors

        /// <summary>
        /// The logger may be null; nothing is logged then.
        /// </summary>
        protected PipeServerBase(IConnectionLogger logger)
        {
            this.logger = logger;
        }

        #endregion

        #region Properties

        public IObservable<Message> OnMessage => onMessage;

        protected abstract string PipeName { get; }

        #endregion

        #region Public methods

        public void Start()
        {
            cancellationTokenSource = new CancellationTokenSource();
            var token = cancellationTokenSource.Token;
            Task.Factory.StartNew(() => AcceptLoop(token), token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public void Stop()
        {
            cancellationTokenSource?.Cancel();

            lock (connections)
            {
                connections.ForEach(c => c.Dispose());
                connections.Clear();
            }

            // A connection of our own ends the wait for a client. Outside Windows, disposing the waiting
            // stream would leave the wait on a closed socket, whose descriptor a later server of this
            // name may get, and that wait would take its clients.
            try
            {
                using (var wake = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut))
                {
                    wake.Connect(1000);
                }
            }
            catch (Exception)
            {
                // No wait was pending.
            }
        }

        #endregion

        #region Protected methods

        protected void OnBroadcast(string message)
        {
            List<Connection> current;
            lock (connections)
            {
                current = new List<Connection>(connections);
            }

            foreach (var connection in current)
            {
                try
                {
                    connection.Send(message);
                }
                catch (Exception)
                {
                    // A client that went away is dropped by its own read loop.
                }
            }
        }

        #endregion

        #region Private methods

        private void AcceptLoop(CancellationToken token)
        {
            NamedPipeServerStream next = null;
            while (!token.IsCancellationRequested)
            {
                var stream = next ?? new NamedPipeServerStream(PipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                    PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                next = null;
                try
                {
                    stream.WaitForConnection();
                }
                catch (Exception)
                {
                    stream.Dispose();
                    continue;
                }

                if (token.IsCancellationRequested)
                {
                    stream.Dispose();
                    break;
                }

                // The next stream is made before this client is served. Outside Windows the pipes of one
                // name share a listening socket that closes with the last of them: a client served and gone
                // before then closed it, and the clients connecting meanwhile were dropped.
                next = new NamedPipeServerStream(PipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                    PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                var connection = new Connection(stream, logger);
                lock (connections)
                {
                    connections.Add(connection);
                }

                Task.Factory.StartNew(() => ReadLoop(connection), TaskCreationOptions.LongRunning);
            }

            next?.Dispose();
        }

        private void ReadLoop(Connection connection)
        {
            try
            {
                string data;
                while ((data = connection.Receive()) != null)
                {
                    // Messages from several clients arrive on their own threads; subscribers see
                    // them one at a time.
                    lock (onMessage)
                    {
                        onMessage.OnNext(new Message(connection, data));
                    }
                }
            }
            catch (Exception)
            {
                // A broken or disposed pipe ends this client only.
            }
            finally
            {
                lock (connections)
                {
                    connections.Remove(connection);
                }

                connection.Dispose();
            }
        }

        #endregion
    }
}
