
namespace CyvaVan.Common.Shared.Settings
{
    /// <summary>
    /// The object which contains the debug logging settings.
    /// </summary>
    public interface IContainsDebugLoggingSettings
    {
        /// <summary>
        /// Gets the debug logging settings.
        /// </summary>
        IDebugLoggingSettings DebugLogging { get; }

        /// <summary>
        /// Gets the cooling logging settings.
        /// </summary>
        ICoolingLoggingSettings CoolingLogging { get; }
    }

    /// <summary>
    /// Interface for cooling logging settings.
    /// </summary>
    public interface ICoolingLoggingSettings
    {
        /// <summary>
        /// Gets or sets a value indicating whether cooling logging is enabled.
        /// </summary>
        bool Enabled { get; set; }
    }
}
