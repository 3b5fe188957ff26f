/*
 * Each public method picks a source by platform, collects the names and then logs them through
 * Report, so every lookup leaves a trace in the cooling log. Read errors are logged and give an
 * empty or partial list instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using CyvaVan.Module.PlatinumDevices.Common.Log;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler
{
    /// <summary>
    /// Names of the installed processors and display adapters, which key the default curve file.
    /// On Windows they come from WMI. Where WMI is not available the processor names are read from
    /// /proc/cpuinfo and no display adapter is known.
    /// </summary>
    internal static class PCPartsDetector
    {
        private const string CpuInfoPath = "/proc/cpuinfo";

        public static List<string> GetProcessorNames(CoolingLogger logger)
        {
            var names = IsWindows()
                ? QueryNames(logger, "SELECT Name FROM Win32_Processor")
                : ReadCpuInfoNames(logger);
            Report(logger, "Processor", names);
            return names;
        }

        public static List<string> GetDisplayAdapterNames(CoolingLogger logger)
        {
            var names = IsWindows()
                ? QueryNames(logger, "SELECT Name FROM Win32_VideoController")
                : new List<string>();
            Report(logger, "Display adapter", names);
            return names;
        }

        private static bool IsWindows()
        {
            // Only the Windows NT platform counts as Windows; any other value, such as Unix, takes
            // the /proc/cpuinfo path.
            return Environment.OSVersion.Platform == PlatformID.Win32NT;
        }

        private static List<string> QueryNames(CoolingLogger logger, string query)
        {
            var names = new List<string>();
            try
            {
                using (var searcher = new ManagementObjectSearcher(query))
                {
                    foreach (var item in searcher.Get())
                    {
                        // The cast gives null when Name is missing or not a string. Blank names
                        // are skipped and the rest are trimmed. Duplicates are kept, so two
                        // identical processors give two entries.
                        var name = item["Name"] as string;
                        if (!string.IsNullOrWhiteSpace(name))
                        {
                            names.Add(name.Trim());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Names gathered before the failure are still returned.
                logger.Error(e);
            }

            return names;
        }

        private static List<string> ReadCpuInfoNames(CoolingLogger logger)
        {
            try
            {
                // Each name is the text after the first ':' on its line. For "model name : Foo
                // CPU" that is "Foo CPU". A line without ':' gives IndexOf -1, so the whole line
                // is kept. A missing file gives an empty list.
                if (File.Exists(CpuInfoPath))
                {
                    // One "model name" line per logical processor; each package is named once.
                    return File.ReadAllLines(CpuInfoPath)
                        .Where(line => line.StartsWith("model name"))
                        .Select(line => line.Substring(line.IndexOf(':') + 1).Trim())
                        .Distinct()
                        .ToList();
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return new List<string>();
        }

        private static void Report(CoolingLogger logger, string part, List<string> names)
        {
            // An empty result still writes one "not detected" line, so the log shows that the part
            // was looked for.
            if (names.Count == 0)
            {
                logger.Info("{0}: not detected", part);
            }

            foreach (var name in names)
            {
                logger.Info("{0}: {1}", part, name);
            }
        }
    }
}
