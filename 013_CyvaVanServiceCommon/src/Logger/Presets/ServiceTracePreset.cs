/*
 * Builds the service trace log: a size-capped rolling file target named Service_Trace.log, with
 * rules sending Info and above from four logger-name prefixes to it. Its layout prints only the
 * exception type and message, followed by a note pointing to the errors log, which holds the full
 * exception text for the same prefixes when debug logging is on.
 */
namespace CyvaVan.Service.Common.Logger.Presets
{
    using CyvaVan.Common.Shared.Logger;
    using NLog.Config;
    using NLog.Layouts;
    using NLog.Targets;

    /// <summary>
    /// The logger service trace preset.
    /// </summary>
    internal class ServiceTracePreset
    {
        /// <summary>
        /// The logger name.
        /// </summary>
        private const string Name = "Service_Trace.log";

        /// <summary>
        /// The logger layout.
        /// </summary>
        private const string Layout = "${longdate} | " +
                                      "${threadid} | " +
                                      "${uppercase:${level}}: ${logger:shortName=true} | " +
                                      "${message} " +
                                      "${onexception:inner=An exception }" +
                                      "${exception:format=Type:maxInnerExceptionLevel=0}" +
                                      "${onexception:inner= (}${exception:format=Message}${onexception:inner=) has occurred. Please see the errors log file for details.}";

        /// <summary>
        /// The service trace preset setup method.
        /// </summary>
        /// <param name="configurator">
        /// The NLog configurator.
        /// </param>
        /// <param name="config">
        /// The LoggingConfiguration instance.
        /// </param>
        internal static void Setup(NLogConfigurator configurator, LoggingConfiguration config)
        {
            // Uses the same 100 MiB rolling limit, with a single kept archive, as the error and
            // messaging targets.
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

            // With Info as the minimum, Info, Warn, Error and Fatal are written and Debug and
            // Trace are dropped; for example, a Warn from a logger under CyvaVan.Devices lands
            // here, but its Debug calls do not.
            var rule = new LoggingRule("CyvaVan.Service.*", NLog.LogLevel.Info, target);
            config.LoggingRules.Add(rule);

            var rule2 = new LoggingRule("CyvaVan.Module.*", NLog.LogLevel.Info, target);
            config.LoggingRules.Add(rule2);

            // This prefix also covers CyvaVan.Common.Connection loggers, so connection messages
            // appear here as well as in the messaging file.
            var rule3 = new LoggingRule("CyvaVan.Common.*", NLog.LogLevel.Info, target);
            config.LoggingRules.Add(rule3);

            var rule4 = new LoggingRule("CyvaVan.Devices.*", NLog.LogLevel.Info, target);
            config.LoggingRules.Add(rule4);
        }
    }
}
