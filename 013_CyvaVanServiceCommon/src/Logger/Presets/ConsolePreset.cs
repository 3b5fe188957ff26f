namespace CyvaVan.Service.Common.Logger.Presets
{
    using CyvaVan.Common.Shared.Logger;
    using NLog.Config;
    using NLog.Layouts;
    using NLog.Targets;

    /// <summary>
    /// The logger console preset.
    /// </summary>
    internal class ConsolePreset
    {
        /// <summary>
        /// The logger name.
        /// </summary>
        private const string Name = "consoleLog";

        /// <summary>
        /// The logger layout.
        /// </summary>
        private const string Layout = "${logger:shortName=true}: ${message} ${exception:format=tostring}";

        /// <summary>
        /// The console preset setup method.
        /// </summary>
        /// <param name="configurator">
        /// The NLog configurator.
        /// </param>
        /// <param name="config">
        /// The LoggingConfiguration instance.
        /// </param>
        internal static void Setup(NLogConfigurator configurator, LoggingConfiguration config)
        {
            var target = new ColoredConsoleTarget
            {
                Name = Name,
                Layout = Layout
            };

            // The target is registered under the same name the rules below refer to; the rules
            // hold the target object directly.
            config.AddTarget(Name, target);

            // Each rule matches a logger-name prefix by wildcard, so only loggers under these six
            // namespaces reach the console, at Info and above.
            var rule = new LoggingRule("CyvaVan.Service.*", NLog.LogLevel.Info, target);
            config.LoggingRules.Add(rule);

            var rule2 = new LoggingRule("CyvaVan.LinkService.*", NLog.LogLevel.Info, target);
            config.LoggingRules.Add(rule2);

            var rule3 = new LoggingRule("CyvaVan.DeviceCache.*", NLog.LogLevel.Info, target);
            config.LoggingRules.Add(rule3);

            var rule4 = new LoggingRule("CyvaVan.Module.*", NLog.LogLevel.Info, target);
            config.LoggingRules.Add(rule4);

            // This prefix also covers loggers under CyvaVan.Common.Connection, which the messaging
            // file receives as well.
            var rule5 = new LoggingRule("CyvaVan.Common.*", NLog.LogLevel.Info, target);
            config.LoggingRules.Add(rule5);

            var rule6 = new LoggingRule("CyvaVan.Devices.*", NLog.LogLevel.Info, target);
            config.LoggingRules.Add(rule6);
        }
    }
}
