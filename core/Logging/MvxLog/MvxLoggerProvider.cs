/*
 * Adapts Microsoft.Extensions.Logging calls onto Logger.Write: each category gets its own Logger,
 * levels are mapped to this log's names, and the caller's formatter builds the text.
 */
using System;
using Microsoft.Extensions.Logging;

namespace LannoDor.Logging.MvxLog
{
    /// <summary>
    /// Gives the framework's Microsoft.Extensions.Logging calls to the LannoDor log files.
    /// </summary>
    public class MvxLoggerProvider : ILoggerProvider
    {
        public Microsoft.Extensions.Logging.ILogger CreateLogger(string categoryName) => new MvxLogger(new Logger(categoryName));

        public void Dispose()
        {
        }

        private class MvxLogger : Microsoft.Extensions.Logging.ILogger
        {
            private readonly Logger _logger;

            public MvxLogger(Logger logger)
            {
                _logger = logger;
            }

            /// <summary>
            /// Scopes add nothing to the lines; null is returned as the scope.
            /// </summary>
            public IDisposable BeginScope<TState>(TState state) where TState : notnull => null;

            /// <summary>
            /// Every level except None is written.
            /// </summary>
            public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                if (!IsEnabled(logLevel))
                    return;

                // Only Information, Warning and Critical are renamed; the rest upper-case their
                // enum name, e.g. Trace, Debug and Error become TRACE, DEBUG and ERROR, matching
                // Logger's own labels.
                var level = logLevel switch
                {
                    LogLevel.Information => "INFO",
                    LogLevel.Warning => "WARN",
                    LogLevel.Critical => "FATAL",
                    _ => logLevel.ToString().ToUpperInvariant()
                };
                _logger.Write(level, exception, formatter(state, exception));
            }
        }
    }
}
