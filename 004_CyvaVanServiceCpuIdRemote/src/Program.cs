/*
 * Runs the CPU-ID host as a single instance and keeps it alive until an event is set. A named
 * mutex paired with a zero-timeout wait makes a second copy return at once. The "-d" flag and a
 * ManualResetEvent are passed to CpuIdServiceHost, and the host's address is printed. The process
 * exits with code 0.
 */
using System;
using System.Linq;
using System.Threading;
 
namespace CyvaVan.Service.CpuIdRemote
{
    class Program
    {
        static string KEY_DISABLE_HDD = "-d";
 
        static void Main(string[] args)
        {
            const string guid = "{140889AB-60AE-4E85-83EA-C17ADE504564}";
            var mtx = new Mutex(true, guid);
            if (!mtx.WaitOne(TimeSpan.Zero, false))
            { 
                return;
            }
 
            //Start Wcf service here
 
            bool disableHdd = args.Any(a => a == KEY_DISABLE_HDD);
            var wait = new ManualResetEvent(false);
 
            try
            {
                using (var host = new CpuIdServiceHost(disableHdd, wait))
                {
                    Console.WriteLine(string.Format("The service is ready at {0}", host.Address));
 
                    // Blocks the main thread until the event handed to the host is set; the host
                    // is disposed only after that.
                    wait.WaitOne();
                }
            }
            finally
            {
                if (wait != null)
                {
                    wait.Dispose();
                    wait = null;
                }
            }
            Environment.Exit(0);
        }
    }
}
