/*
 * Entry point that lets only one instance run, using a named mutex, and runs the monitor until it
 * returns.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CyvaVan.Common.Shared;

namespace CyvaVan.Service.DisplayAdapter
{
    internal class Program
    {
        #region Main

        static void Main(string[] args)
        {
            var mutex = new Mutex(true, "{B58804A2-367E-44B9-BB32-BDDF91AC1E}");
            // WaitOne(0) does not wait, so if another process holds the mutex, this process quits
            // at once.
            if (!mutex.WaitOne(0, false))
            {
                return;
            }

            try
            {
                var monitor = new Monitor();
                monitor.Run();
            }
            catch (Exception ex)
            {
                // Cancellation from a release message is a normal shutdown and is not logged.
                if (!(ex is TaskCanceledException))
                {
                    CyvaVan.Common.Shared.Logger.EventLog.Log(string.Format("Process got an exception: {0}", ex));
                }
            }
            finally
            {
                // The process ends with exit code 0 in every case, including after errors.
                Environment.Exit(0);
            }
        }

        #endregion
    }
}
