/*
 * Finds when the system and a service last shut down, using the registry and the Application event
 * log. Each method writes any exception to the console and then returns DateTime.MinValue.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Win32;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler
{
    internal class CujoCoolerLifecycleHelper
    {
        public static DateTime GetLastSystemShutdown()
        {
            try
            {
                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("System\\CurrentControlSet\\Control\\Windows");

                // ShutdownTime is binary. Its first eight bytes are read as a 64-bit FILETIME and
                // converted to local time. A missing key or value throws and ends in the catch.
                byte[] shutdownValue = (byte[])(registryKey.GetValue("ShutdownTime"));
                long lastShutdown = BitConverter.ToInt64(shutdownValue, 0);
                return DateTime.FromFileTime(lastShutdown);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }

            return DateTime.MinValue;
        }

        public static DateTime GetLastServiceShutdown()
        {
            try
            {
                if (EventLog.Exists("Application"))
                {
                    var eventLog = new EventLog("Application", System.Environment.MachineName, "EventLog");
                    EventLogEntry[] entries = new EventLogEntry[eventLog.Entries.Count];
                    eventLog.Entries.CopyTo(entries, 0);

                    // Keeps entries from the named source whose message starts with the stop text
                    // and takes the last one in log order. With no match, LastOrDefault yields
                    // default(DateTime), which equals DateTime.MinValue.
                    return entries.Where(x => x.Source == "CLinkIntegrationService" && x.Message.StartsWith("Service stopped"))
                        .Select(x => x.TimeGenerated).LastOrDefault();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }

            return DateTime.MinValue;
        }
    }
}
