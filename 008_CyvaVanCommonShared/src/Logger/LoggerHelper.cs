/*
 * NLog helpers: one reports whether LogManager holds a configuration, the other deletes each file
 * directly inside a folder and leaves its subfolders in place.
 */
using NLog;
using NLog.Targets.Wrappers;

namespace CyvaVan.Common.Shared.Logger
{
    public static class LoggerHelper
    {
        public static bool CanUseLogger()
        {
            return LogManager.Configuration != null;
        }

        public static void RemoveLogs(string path)
        {
            var directoryInfo = new System.IO.DirectoryInfo(path);
            foreach(var file in directoryInfo.GetFiles())
            {
                file.Delete();
            }
        }
    }
}
