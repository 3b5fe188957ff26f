/*
 * Builds the service error log: a size-capped rolling file target named Service_Error.log, whose
 * layout adds thread, machine name, assembly version and the full exception text. Rules send Error
 * and Fatal events from six logger-name prefixes to it. ServiceNLogConfigurator runs this only
 * when debug logging is enabled, together with the trace preset, so an error from a shared prefix
 * is written to both files.
 */
namespace CyvaVan.Service.Common.Logger.Presets
{
    using CyvaVan.Common.Shared.Logger;
    using NLog.Config;
    using NLog.Layouts;
    using NLog.Targets;

    /// <summary>
    /// The logger service errors preset.
    /// </summary>
    internal class ServiceErrorPreset
    {
        /// <summary>
        /// The logger name.
        /// </summary>
        private const string Name = "Service_Error.log";

        /// <summary>
        /// The logger layout.
        /// </summary>
        private const string Layout = "${longdate} | ${threadid} | ${machinename} | ${assembly-version} | ${logger:shortName=true} | ${message} " +
                                      "${onexception:inner=${newline}}" +
                                      "${exception:format=tostring}" +
                                      "${newline}";

        /// <summary>
        /// The service errors preset setup method.
        /// </summary>
        /// <param name="configurator">
        /// The NLog configurator.
        /// </param>
        /// <param name="config">
        /// The LoggingConfiguration instance.
        /// </param>
        internal static void Setup(NLogConfigurator configurator, LoggingConfiguration config)
        {
            // Archiving starts once the file passes 100 * 1024 * 1024 = 104,857,600 bytes; with
            // MaxArchiveFiles at 1, only the newest archive is kept beside the live file.
            var target = new FileTarget
            {
                Name = Name,
                FileName = configurator.GetFileName(Name),
                Layout = Layout,
                ArchiveAboveSize = 100 * 1024 * 1024,
                MaxArchiveFiles = 1,
                ArchiveNumbering = ServiceNLogConfigurator.ArchiveNumbering
            };

            config.AddTarget(Name, target);

            // With Error as the minimum level, Info and Warn events from these loggers are kept
            // out of this file.
            var rule = new LoggingRule("CyvaVan.Service.*", NLog.LogLevel.Error, target);
            config.LoggingRules.Add(rule);

            var rule2 = new LoggingRule("CyvaVan.Module.*", NLog.LogLevel.Error, target);
            config.LoggingRules.Add(rule2);

            var rule3 = new LoggingRule("CyvaVan.Common.*", NLog.LogLevel.Error, target);
            config.LoggingRules.Add(rule3);

            var rule4 = new LoggingRule("CyvaVan.Devices.*", NLog.LogLevel.Error, target);
            config.LoggingRules.Add(rule4);

            // Linking to third party libs
            var rule5 = new LoggingRule("SiUSBXpWrapper.*", NLog.LogLevel.Error, target);
            config.LoggingRules.Add(rule5);

            // The trace preset has no LinkService rule, so these errors reach this file, the
            // messaging file and the console, but not the trace file.
            var rule6 = new LoggingRule("CyvaVan.LinkService.*", NLog.LogLevel.Error, target);
            config.LoggingRules.Add(rule6);
        }
    }
}
