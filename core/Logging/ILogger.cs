/*
 * A levelled logging contract from trace to error; the overloads that take an exception take a
 * plain message and no format arguments.
 */
using System;

namespace LannoDor.Logging
{
    /// <summary>
    /// Messages with arguments are composite format strings ("{0}").
    /// </summary>
    public interface ILogger
    {
        void Trace(string message, params object[] args);

        void Debug(string message, params object[] args);

        void Info(string message, params object[] args);

        void Warn(string message, params object[] args);

        void Warn(Exception exception, string message);

        void Error(string message, params object[] args);

        /// <summary>
        /// The message may be left out, so an exception can be logged alone.
        /// </summary>
        void Error(Exception exception, string message = null);
    }
}
