namespace CyvaVan.Service.Common.Logger
{
    using CyvaVan.Common.Shared.Logger;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Service.Common.Logger.Presets;
    using NLog.Config;
    using NLog.Targets;

    /// <summary>
    /// The Service Nlog Configurator.
    /// </summary>
    public class ServiceNLogConfigurator : NLogConfigurator
    {
        /// <summary>
        /// Specifies the rule for determining the actual file name of the archive file based on its sequence number or date/time.
        /// </summary>
        public const ArchiveNumberingMode ArchiveNumbering = ArchiveNumberingMode.Rolling;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceNLogConfigurator" /> class.
        /// </summary>
        /// <param name="settings">Settings with debug logging settings setting.</param>
        public ServiceNLogConfigurator(IContainsDebugLoggingSettings settings)
            : base(settings)
        {
        }

        /// <summary>
        /// Prepare logger configuration object with supported configurations.
        /// </summary>
        /// <returns>The Configuration object.</returns>
        protected override NLog.Config.LoggingConfiguration PrepareConfiguration()
        {
            var config = new LoggingConfiguration();

            // The trace, error and messaging files exist only while debug logging is enabled, so
            // no error file is written otherwise.
            if (this.Settings.DebugLogging.EnableDebugLogging)
            {
                ServiceTracePreset.Setup(this, config);
                ServiceErrorPreset.Setup(this, config);
                MessagingPreset.Setup(this, config);
            }

            // The cooling file has its own switch, independent of debug logging.
            if (this.Settings.CoolingLogging.Enabled)
            {
                ElmetecCoolingPreset.Setup(this, config);
            }

            // Console output is always configured, whatever the settings.
            ConsolePreset.Setup(this, config);

            return config;
        }
    }
}
