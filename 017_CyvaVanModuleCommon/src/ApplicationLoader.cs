using System.Diagnostics;
using System.IO;

namespace CyvaVan.Common
{
    /// <summary>
    /// Starts and stops the helper programs that the service runs beside itself.
    /// </summary>
    public static class ApplicationLoader
    {
        /// <summary>
        /// Starts a program from a command line of the form "\"path\" arguments", without a window.
        /// </summary>
        public static bool StartProcessAndBypassUAC(string commandLine)
        {
            string fileName = commandLine;
            string arguments = string.Empty;
            if (commandLine.StartsWith("\""))
            {
                int end = commandLine.IndexOf('"', 1);
                fileName = commandLine.Substring(1, end - 1);
                arguments = commandLine.Substring(end + 1).Trim();
            }
            var startInfo = new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                WorkingDirectory = Path.GetDirectoryName(fileName)
            };
            return Process.Start(startInfo) != null;
        }

        /// <summary>
        /// Ends every running process of the given program file name.
        /// </summary>
        public static void StopProcess(string exeName)
        {
            foreach (var process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exeName)))
            {
                process.Kill();
                process.Dispose();
            }
        }
    }
}
