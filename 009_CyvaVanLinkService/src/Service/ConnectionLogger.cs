/*
 * Logs connection traffic at info level with a Received or Sent prefix. Each direction is gated
 * separately by the debug-logging interaction settings, which also format the message text before
 * it is logged.
 */
using CyvaVan.Common.Connection;
using CyvaVan.Common.Shared.Logger;
using CyvaVan.Common.Shared.Settings;

namespace CyvaVan.LinkService.Service
{
    public class ConnectionLogger : IConnectionLogger
    {
        private readonly ILog logger;

        private readonly IContainsDebugLoggingServiceInteractionSettings debugLoggingServiceInteraction;

        public ConnectionLogger(ILog logger, IContainsDebugLoggingServiceInteractionSettings debugLoggingServiceInteraction)
        {
            this.logger = logger;
            this.debugLoggingServiceInteraction = debugLoggingServiceInteraction;
        }

        public void LogReceived(string message)
        {
            // Comparing the null-conditional result with true treats a missing settings object as
            // logging switched off, instead of throwing.
            if (debugLoggingServiceInteraction?.DebugLoggingServiceInteraction.CanLogReceived() == true)
            {
                logger.Info("Received: " + debugLoggingServiceInteraction.DebugLoggingServiceInteraction.GetMessage(message));
            }
        }

        public void LogSent(string message)
        {
            // Same gate for outgoing messages, checked on its own so that sent traffic can be
            // logged independently of received traffic.
            if (debugLoggingServiceInteraction?.DebugLoggingServiceInteraction.CanLogSent() == true)
            {
                logger.Info("Sent: " + debugLoggingServiceInteraction.DebugLoggingServiceInteraction.GetMessage(message));
            }
        }
    }
}
