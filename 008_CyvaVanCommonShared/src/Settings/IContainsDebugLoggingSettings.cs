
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

    /// <summary>
    /// The object which contains the settings for logging the service's client messages.
    /// </summary>
    public interface IContainsDebugLoggingServiceInteractionSettings
    {
        /// <summary>
        /// Gets the service interaction logging settings.
        /// </summary>
        IDebugLoggingServiceInteractionSettings DebugLoggingServiceInteraction { get; }
    }

    /// <summary>
    /// Which client messages are logged, and how.
    /// </summary>
    public interface IDebugLoggingServiceInteractionSettings
    {
        /// <summary>
        /// Whether client messages received by the service are to be logged. As a method rather
        /// than a property, an implementation may work out the answer afresh on each call.
        /// </summary>
        bool CanLogReceived();

        /// <summary>
        /// Whether client messages sent by the service are to be logged, decided independently of
        /// received ones.
        /// </summary>
        bool CanLogSent();

        /// <summary>
        /// The message as it is to be written to the log.
        /// </summary>
        string GetMessage(string message);
    }
}
