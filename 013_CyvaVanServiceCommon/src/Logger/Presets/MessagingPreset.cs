namespace CyvaVan.Service.Common.Logger.Presets
{
    using CyvaVan.Common.Shared.Logger;
    using NLog.Config;
    using NLog.Layouts;
    using NLog.Targets;

    /// <summary>
    /// The logger debug messaging preset.
    /// </summary>
    internal class MessagingPreset
    {
        /// <summary>
        /// The logger name.
        /// </summary>
        private const string Name = "Service_Messaging.log";

        /// <summary>
        /// The logger layout.
        /// </summary>
        private const string Layout = "${longdate} | " +
                                      "${message} " +
                                      "${onexception:inner=${newline}}" +
                                      "${exception:format=tostring}" +
                                      "${newline}";

        /// <summary>
        /// The debug messaging preset setup method.
        /// </summary>
        /// <param name="configurator">
        /// The NLog configurator.
        /// </param>
        /// <param name="config">
        /// The LoggingConfiguration instance.
        /// </param>
        internal static void Setup(NLogConfigurator configurator, LoggingConfiguration config)
        {
            // Rolls over at 100 MB and keeps one archive, with numbering shared through
            // ServiceNLogConfigurator.ArchiveNumbering.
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

            // Only link-service and connection loggers are written here, at Info and above; the
            // layout puts a blank line after every entry.
            var rule = new LoggingRule("CyvaVan.LinkService.*", NLog.LogLevel.Info, target);
            config.LoggingRules.Add(rule);

            var rule2 = new LoggingRule("CyvaVan.Common.Connection.*", NLog.LogLevel.Info, target);
            config.LoggingRules.Add(rule2);
        }
    }
}
