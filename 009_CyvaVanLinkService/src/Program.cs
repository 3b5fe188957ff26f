/*
 * Runs the service either interactively in a console or under the service control manager. In an
 * interactive session it finds the process that owns the foreground window. It attaches to that
 * process's console when the process is cmd, and otherwise creates a new console. It then starts
 * the service with the command-line arguments, waits for Enter, stops the service and frees the
 * console.
 */
using System;
using System.Diagnostics;
using CyvaVan.LinkService.Service;
using CyvaVan.LinkService.Service.Base;
using Microsoft.Win32;

namespace CyvaVan.LinkService
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            var service = new WindowsService();
            if (Environment.UserInteractive)
            {
                var current = NativeApi.GetForegroundWindow();

                var pid = 0;
                NativeApi.GetWindowThreadProcessId(current, out pid);
                var proc = Process.GetProcessById(pid);

                // Attach to the console if launched from CMD, otherwise allocate a new one
                if ("cmd".Equals(proc.ProcessName, StringComparison.InvariantCultureIgnoreCase))
                {
                    NativeApi.AttachConsole(proc.Id);
                }
                else
                {
                    NativeApi.AllocConsole();
                }

                service.Start(args);
                Console.WriteLine("Press <Enter> to stop the service");
                Console.ReadLine();
                service.Stop();
                NativeApi.FreeConsole();
            }
            else
            {
                ServiceBaseEx.Run(service);
            }

            // Exit ends the process with code zero on both paths, even if other foreground threads
            // are still running.
            Environment.Exit(0);
        }
    }
}
