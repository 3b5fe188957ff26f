/*
 * Declares five log levels, Trace, Debug, Info, Error and Fatal. Each level has the same five
 * overloads: a plain message, a value of any type, a value with a format provider, an exception
 * with a message, and a format string with its arguments.
 */
using System;

namespace CyvaVan.Common.Shared.Logger
{
    /// <summary>
    /// The logger that TemplateExt.CreateLogger hands out.
    /// </summary>
    public interface ILog
    {
        void Trace(string message);
        void Trace<T>(T value);
        void Trace<T>(IFormatProvider formatProvider, T value);
        void Trace(Exception exception, string message);
        void Trace(string message, params object[] args);

        void Debug(string message);
        void Debug<T>(T value);
        void Debug<T>(IFormatProvider formatProvider, T value);
        void Debug(Exception exception, string message);
        void Debug(string message, params object[] args);

        void Info(string message);
        void Info<T>(T value);
        void Info<T>(IFormatProvider formatProvider, T value);
        void Info(Exception exception, string message);
        void Info(string message, params object[] args);

        /// <summary>
        /// No Warn level is declared, so the levels go straight from Info to Error.
        /// </summary>
        void Error(string message);
        void Error<T>(T value);
        void Error<T>(IFormatProvider formatProvider, T value);
        void Error(Exception exception, string message);
        void Error(string message, params object[] args);

        void Fatal(string message);
        void Fatal<T>(T value);
        void Fatal<T>(IFormatProvider formatProvider, T value);
        void Fatal(Exception exception, string message);
        void Fatal(string message, params object[] args);
    }
}
