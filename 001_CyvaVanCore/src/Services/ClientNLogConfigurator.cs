/*
 * Builds the desktop client's NLog configuration through the inherited configurator. It uses the
 * inherited Settings, DefaultPath, ArchiveAboveSize and MaxArchiveFiles.
 */
namespace CyvaVan.Core.Services
{
    using System.IO;
    using CyvaVan.Common.Shared.Logger;
    using CyvaVan.Common.Shared.Settings;
    using NLog;
    using NLog.Config;
    using NLog.Targets;

    /// <summary>
    /// The desktop client's log: one trace file in the folder of the debug logging settings while
    /// debug logging is on, nothing otherwise.
    /// </summary>
    public class ClientNLogConfigurator : NLogConfigurator
    {
        public const string LogFileName = "CLinkClient.log";

        public ClientNLogConfigurator(IContainsDebugLoggingSettings settings)
            : base(settings)
        {
        }

        protected override LoggingConfiguration PrepareConfiguration()
        {
            var config = new LoggingConfiguration();
            var debugLogging = this.Settings.DebugLogging;
            // A missing DebugLogging section counts as off. The configuration then goes back
            // empty, with no target and no rule, so NLog writes nothing.
            if (debugLogging != null && debugLogging.EnableDebugLogging)
            {
                // A null LoggingFolder falls back to DefaultPath. The file name is fixed, so the
                // path ends in CLinkClient.log either way.
                var file = new FileTarget("client")
                {
                    FileName = Path.Combine(debugLogging.LoggingFolder ?? this.DefaultPath, LogFileName),
                    ArchiveAboveSize = ArchiveAboveSize,
                    MaxArchiveFiles = MaxArchiveFiles
                };
                config.AddTarget(file);
                // Trace through Fatal spans every NLog level, so each message of each logger
                // reaches the file.
                config.AddRule(LogLevel.Trace, LogLevel.Fatal, file);
            }

            return config;
        }
    }
}
