/*
 * Adapts an NLog logger to the ILog interface so that callers can log at the Debug, Trace, Info,
 * Error and Fatal levels. Every method first calls CheckConfiguration, which asks
 * LoggerHelper.CanUseLogger and treats any exception there as false. Only when that returns true
 * does it forward the same arguments to the NLog method of the same level. Each body sits inside
 * an empty catch, so nothing thrown by the check or by NLog ever reaches the caller, and the entry
 * is simply lost.
 */
using System;
using NLog;

namespace CyvaVan.Common.Shared.Logger
{
    class LoggerAdapter : ILog
    {
        /// <summary>
        /// The wrapped NLog logger. It is set once by the constructor, never replaced, and used by
        /// every level method below.
        /// </summary>
        private readonly NLog.Logger log;

        public LoggerAdapter(NLog.Logger logger)
        {
            this.log = logger;
        }

        #region ILog Members

        public void Debug(string message)
        {
            // The try covers the configuration check as well as the write, and the same shape
            // repeats in every method of this region. An exception raised while NLog renders or
            // writes the entry is discarded here instead of being thrown to the caller.
            try
            {
                if (CheckConfiguration())
                    log.Debug(message);
            }
            catch { }
        }

        /// <summary>
        /// Unlike Error&lt;T&gt; and Fatal&lt;T&gt;, this overload does not handle an Exception
        /// value separately: NLog receives it as a plain value, with no exception attached.
        /// </summary>
        public void Debug<T>(T value)
        {
            try
            {
                if (CheckConfiguration())
                    log.Debug(value);
            }
            catch { }
        }

        public void Debug<T>(IFormatProvider formatProvider, T value)
        {
            try
            {
                if (CheckConfiguration())
                    log.Debug(formatProvider, value);
            }
            catch { }
        }

        public void Debug(Exception exception, string message)
        {
            try
            {
                if (CheckConfiguration())
                    log.Debug(exception, message);
            }
            catch { }
        }

        /// <summary>
        /// The args go to NLog as the format arguments for message. When the caller passes none,
        /// the params array is empty rather than null.
        /// </summary>
        public void Debug(string message, params object[] args)
        {
            try
            {
                if (CheckConfiguration())
                    log.Debug(message, args);
            }
            catch { }
        }

        public void Trace(string message)
        {
            try
            {
                if (CheckConfiguration())
                    log.Trace(message);
            }
            catch { }
        }

        public void Trace<T>(T value)
        {
            try
            {
                if (CheckConfiguration())
                    log.Trace(value);
            }
            catch { }
        }

        public void Trace<T>(IFormatProvider formatProvider, T value)
        {
            try
            {
                if (CheckConfiguration())
                    log.Trace(formatProvider, value);
            }
            catch { }
        }

        public void Trace(Exception exception, string message)
        {
            try
            {
                if (CheckConfiguration())
                    log.Trace(exception, message);
            }
            catch { }
        }

        public void Trace(string message, params object[] args)
        {
            try
            {
                if (CheckConfiguration())
                    log.Trace(message, args);
            }
            catch { }
        }

        public void Info(string message)
        {
            try
            {
                if (CheckConfiguration())
                    log.Info(message);
            }
            catch { }
        }

        public void Info<T>(T value)
        {
            try
            {
                if (CheckConfiguration())
                    log.Info(value);
            }
            catch { }
        }

        public void Info<T>(IFormatProvider formatProvider, T value)
        {
            try
            {
                if (CheckConfiguration())
                    log.Info(formatProvider, value);
            }
            catch { }
        }

        public void Info(Exception exception, string message)
        {
            try
            {
                if (CheckConfiguration())
                    log.Info(exception, message);
            }
            catch { }
        }

        public void Info(string message, params object[] args)
        {
            try
            {
                if (CheckConfiguration())
                    log.Info(message, args);
            }
            catch { }
        }

        public void Error(string message)
        {
            try
            {
                if (CheckConfiguration())
                    log.Error(message);
            }
            catch { }
        }

        /// <summary>
        /// This provider overload passes value straight through, so an Exception passed here is not
        /// attached as an exception either.
        /// </summary>
        public void Error<T>(IFormatProvider formatProvider, T value)
        {
            try
            {
                if (CheckConfiguration())
                    log.Error(formatProvider, value);
            }
            catch { }
        }

        /// <summary>
        /// Chooses between NLog's exception overload and its value overload at run time, because
        /// the same generic entry point is used both for exceptions and for ordinary values.
        /// </summary>
        public void Error<T>(T value)
        {
            try
            {
                if (CheckConfiguration())
                {
                    // The as-cast gives null both for a T that is not an Exception and for a null
                    // value, so both cases take the plain value branch. For example,
                    // Error<string>(null) logs a null value.
                    Exception exception = value as Exception;
                    // An Exception is logged with the fixed message "->", so NLog attaches it as
                    // the entry's exception instead of rendering it as the message text.
                    if (exception != null)
                        log.Error(value as Exception, "->");
                    else
                        log.Error(value);
                }
            }
            catch { }
        }

        public void Error(Exception exception, string message)
        {
            try
            {
                if (CheckConfiguration())
                    log.Error(exception, message);
            }
            catch { }
        }

        public void Error(string message, params object[] args)
        {
            try
            {
                if (CheckConfiguration())
                    log.Error(message, args);
            }
            catch { }
        }

        public void Fatal(string message)
        {
            try
            {
                if (CheckConfiguration())
                    log.Fatal(message);
            }
            catch { }
        }

        public void Fatal<T>(T value)
        {
            try
            {
                if (CheckConfiguration())
                {
                    // Same split as in Error<T>: an Exception is attached with the message "->",
                    // and any other value, including null, is logged as a plain value.
                    Exception exception = value as Exception;
                    if (exception != null)
                        log.Fatal(value as Exception, "->");
                    else
                        log.Fatal(value);
                }
            }
            catch { }
        }

        public void Fatal<T>(IFormatProvider formatProvider, T value)
        {
            try
            {
                if (CheckConfiguration())
                    log.Fatal(formatProvider, value);
            }
            catch { }
        }

        public void Fatal(Exception exception, string message)
        {
            try
            {
                if (CheckConfiguration())
                    log.Fatal(exception, message);
            }
            catch { }
        }

        public void Fatal(string message, params object[] args)
        {
            try
            {
                if (CheckConfiguration())
                    log.Fatal(message, args);
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// The gate consulted before every write. No result is cached in this class, so a change in
        /// what LoggerHelper.CanUseLogger returns takes effect on the next log call.
        /// </summary>
        private bool CheckConfiguration()
        {
            try
            {
                return LoggerHelper.CanUseLogger();
            }
            catch
            {
                // Any failure while checking counts as "cannot log", so the calling method writes
                // nothing and returns normally.
                return false;
            }
        }
    }
}
