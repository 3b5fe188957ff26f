namespace CyvaVan.Service.Common.Logger.Presets
{
    using System.IO;
    using CyvaVan.Common.Shared.Logger;
    using NLog.Config;
    using NLog.Layouts;
    using NLog.Targets;

    /// <summary>
    /// The logger ElmetecCooling preset.
    /// </summary>
    public class ElmetecCoolingPreset
    {
        /// <summary>
        /// The logger name.
        /// </summary>
        private const string LoggerName = "ElmetecCooling";

        /// <summary>
        /// The name.
        /// </summary>
        private const string Name = "Elmetec_Cooling.log";

        /// <summary>
        /// The logger layout.
        /// </summary>
        private const string Layout = "${longdate} | " +
                                      "${threadid} | " +
                                      "${uppercase:${level}} | " +
                                      "${message} " +
                                      "${onexception:inner=An exception }" +
                                      "${exception:format=Type:maxInnerExceptionLevel=0}" +
                                      "${onexception:inner= (}" +
                                      "${exception:format=Message}" +
                                      "${onexception:inner=) has occurred. Please see the errors log file for details.}";

        /// <summary>
        /// The cooling preset setup method.
        /// </summary>
        /// <param name="configurator">
        /// The NLog configurator.
        /// </param>
        /// <param name="config">
        /// The LoggingConfiguration instance.
        /// </param>
        internal static void Setup(NLogConfigurator configurator, LoggingConfiguration config)
        {
            // Unlike the other file presets, the path is joined with Path.Combine on DefaultPath
            // rather than taken from GetFileName.
            var target = new FileTarget
            {
                Name = Name,
                FileName = Path.Combine(configurator.DefaultPath, Name),
                Layout = Layout,
                ArchiveAboveSize = 100 * 1024 * 1024,
                MaxArchiveFiles = 1,
                ArchiveNumbering = ServiceNLogConfigurator.ArchiveNumbering
            };

            config.AddTarget(Name, target);

            // Matches only the logger named exactly ElmetecCooling, with no wildcard, and takes
            // every level from Trace up.
            var rule = new LoggingRule(LoggerName, NLog.LogLevel.Trace, target);
            config.LoggingRules.Add(rule);
        }
    }
}
