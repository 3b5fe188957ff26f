/*
 * Starts operating-system processes. One method opens a file through Process.Start and reports
 * failure as false, and the other shuts the machine down with the shutdown command.
 */
using System;
using System.Diagnostics;

namespace CyvaVan.Common.Shared.Utils
{
    /// <summary>
    /// Utility for calling OS processes.
    /// </summary>
    public static class OperatingSystemUtil
    {
        /// <summary>
        /// Any exception from Process.Start, such as a missing file, gives false. A true result
        /// only means that the start call did not throw.
        /// </summary>
        public static bool TryRunFile(string filePath)
        {
            try
            {
                Process.Start(filePath);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public static void ShutdownPC(int? delaySeconds)
        {
            // A null delay means an immediate shutdown. For example, 30 produces the arguments "/s
            // /t 30".
            var seconds = delaySeconds ?? 0;
            var argument = String.Format("/s /t {0}", seconds);
            var shutdownPath = "shutdown";

            // Runs without a window and without the shell. The process is not awaited, and
            // exceptions from Process.Start reach the caller.
            Process.Start
                (
                    new ProcessStartInfo(shutdownPath, argument)
                    {
                        CreateNoWindow = true,
                        UseShellExecute = false
                    }
                );
        }
    }
}
