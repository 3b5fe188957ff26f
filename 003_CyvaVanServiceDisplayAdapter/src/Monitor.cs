/*
 * Runs the service: a pipe server answers client messages while an async loop refreshes the cached
 * display adapter data. Each accepted message resets lastRequest, and the loop reads it to choose
 * its pace: it polls every second while requests are recent, sleeps 30 seconds after one idle
 * minute and exits after five idle minutes. A get-data message replies with the cache as JSON, and
 * release cancels the shared token. While the power watcher reports the machine asleep, the loop
 * only waits five seconds at a time.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyvaVan.Common.Shared;
using CyvaVan.Module.DisplayAdapter.Amd;
using Newtonsoft.Json;

namespace CyvaVan.Service.DisplayAdapter
{
    public class Monitor
    {
        #region Fields

        private readonly AmdDisplayAdapterComponent displayComponent = new AmdDisplayAdapterComponent();

        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        private readonly CacheVisitor cacheVisitor = new CacheVisitor();

        private readonly PipeServer server = new PipeServer();

        private DateTime lastRequest = DateTime.Now;

        #endregion

        #region Constructors

        public Monitor()
        {
            // The handler is attached here, before Run starts the server, so no message arrives
            // without a handler.
            server.OnMessage.Subscribe(OnMessageArrived);
        }

        #endregion

        #region Public func

        public void Run()
        {
            server.Start();

            Console.WriteLine(DateTime.Now + @" Pipe server was started");

            // Blocks the caller until the loop ends. After release, a pending Task.Delay throws
            // TaskCanceledException, which surfaces here.
            MainLoop().GetAwaiter().GetResult();
        }

        #endregion

        #region Private methods

        private async Task MainLoop()
        {
            // lastRequest starts at construction, so a process that never gets a request still
            // runs for up to five minutes.
            while ((DateTime.Now - lastRequest).TotalMinutes < 5 && !cancellationTokenSource.IsCancellationRequested)
            {
                // Takes the shared watcher on each pass; it stays alive for the whole process.
                var watcher = PowerManagementWatcher.Instance;
                {                   
                    if (watcher.IsAwake)
                    {
                        if ((DateTime.Now - lastRequest).TotalMinutes < 1)
                        {
                            // The visitor is handed to the adapter component only while the last
                            // request is under a minute old.
                            await displayComponent.Accept(cacheVisitor);
                            await Task.Delay(1000, cancellationTokenSource.Token);
                        }
                        else
                        {
                            Console.WriteLine(DateTime.Now + @" Last request was more than 1 minute ago. Will sleep for 30 secs.");
                            await Task.Delay(30 * 1000, cancellationTokenSource.Token);
                        }
                    }
                    else
                    {
                        await Task.Delay(5 * 1000, cancellationTokenSource.Token);
                    }
                }
            }

            Console.WriteLine(DateTime.Now + @" Last request was more than 5 minutes ago. Goodbye!");
        }

        private void OnMessageArrived(global::CyvaVan.Common.Connection.Message message)
        {
            try
            {
                // Messages from a disconnected client are dropped and do not reset the idle timer.
                if (message != null && message.Connection.IsConnected)
                {
                    Console.WriteLine(@"{0} Message '{1}' received", DateTime.Now, message.Data);
                    lastRequest = DateTime.Now;

                    // Unknown commands still reset the idle timer but get no reply.
                    switch (message.Data)
                    {
                        case IncomingMessages.GetData:
                            message.Connection.Send(JsonConvert.SerializeObject(cacheVisitor.GetCachedInfo()));
                            break;
                        case IncomingMessages.Release:
                            Console.WriteLine(@"{0} Releasing...", DateTime.Now);
                            cancellationTokenSource.Cancel();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures such as a failed send are only printed, so one bad message does not
                // stop message handling.
                Console.WriteLine(@"Error: " + ex.Message);
            }
        }

        #endregion
    }
}
