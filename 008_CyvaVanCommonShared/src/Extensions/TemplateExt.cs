using System;
using System.Collections.Concurrent;
using CyvaVan.Common.Shared.Logger;
using LogManager = NLog.LogManager;

namespace CyvaVan.Common.Shared.Extensions
{
    public static class TemplateExt
    {
        #region Fields

        /// <summary>
        /// Container with loggers
        /// </summary>
        private static readonly ConcurrentDictionary<string, ILog> Loggers = new ConcurrentDictionary<string, ILog>();

        #endregion

        /// <summary>
        /// Method for creating logger for any classes
        /// </summary>
        public static ILog CreateLogger<T>(this T obj) where T : class
        {
            // Uses the runtime type, so a derived class gets its own logger, not the logger for T.
            // A null obj throws.
            return CreateLogger(obj.GetType());
        }

        /// <summary>
        /// Method for creating logger for any classes
        /// </summary>
        /// <returns>New or existed logger</returns>
        public static ILog CreateLogger(this Type type)
        {
            // GetOrAdd may run the factory more than once under a race, but only one adapter is
            // stored and returned.
            return Loggers.GetOrAdd(type.FullName, (name) => new LoggerAdapter(LogManager.GetLogger(name)));
        }

        /// <summary>
        /// Method for creating logger for any classes
        /// </summary>
        /// <returns>New or existed logger</returns>
        public static ILog CreateLoggerByName<T>(this T type, string loggerName)
        {
            // A null loggerName falls back to the runtime type name of the object, so it shares
            // the cache entry with CreateLogger for that type.
            return Loggers.GetOrAdd(loggerName ?? type.GetType().FullName, (name) => new LoggerAdapter(LogManager.GetLogger(name)));
        }
    }
}
