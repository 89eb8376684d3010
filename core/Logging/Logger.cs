/*
 * Funnels every level into Write, which stamps a line with local time, level and logger name,
 * echoes it through System.Diagnostics.Debug, then appends it to the day's file. The writer and
 * its path are static, so all Logger instances share one open file behind a single lock. The
 * writer is reopened only when the computed path changes: on the first write, after midnight, or
 * after the log directory is overridden.
 */
using System;
using System.Globalization;
using System.IO;

namespace LannoDor.Logging
{
    /// <summary>
    /// Appends lines to one file a day, LannoDor-yyyyMMdd.log in LoggerConfig.LogDirectory, shared
    /// by every logger of the process. A failure to write is ignored, so logging never throws.
    /// </summary>
    public class Logger : ILogger
    {
        /// <summary>
        /// One lock for all instances, since they share the writer below.
        /// </summary>
        private static readonly object Sync = new();
        private static StreamWriter _writer;
        private static string _writerPath;

        private readonly string _name;

        public Logger(string name)
        {
            _name = name;
        }

        public void Trace(string message, params object[] args) => Write("TRACE", null, message, args);

        public void Debug(string message, params object[] args) => Write("DEBUG", null, message, args);

        public void Info(string message, params object[] args) => Write("INFO", null, message, args);

        public void Warn(string message, params object[] args) => Write("WARN", null, message, args);

        public void Warn(Exception exception, string message) => Write("WARN", exception, message);

        public void Error(string message, params object[] args) => Write("ERROR", null, message, args);

        public void Error(Exception exception, string message = null) => Write("ERROR", exception, message);

        internal void Write(string level, Exception exception, string message, object[] args = null)
        {
            var now = DateTime.Now;
            var line = $"{now:yyyy-MM-dd HH:mm:ss.fff} {level} [{_name}] {Format(message, args)}";
            if (exception is not null)
                line += Environment.NewLine + exception;

            System.Diagnostics.Debug.WriteLine(line);
            try
            {
                lock (Sync)
                {
                    var path = Path.Combine(LoggerConfig.LogDirectory, $"LannoDor-{now:yyyyMMdd}.log");
                    // Comparing the full path catches both a new day and a changed LogDirectory.
                    if (path != _writerPath)
                    {
                        _writer?.Dispose();
                        // Cleared first so that, if opening the new file throws, the next write
                        // tries again instead of reusing the disposed writer.
                        _writerPath = null;
                        Directory.CreateDirectory(LoggerConfig.LogDirectory);
                        // ReadWrite sharing lets others read the file while it is open, and
                        // AutoFlush passes each line on without waiting for a buffer to fill.
                        _writer = new StreamWriter(new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
                        _writerPath = path;
                    }

                    _writer.WriteLine(line);
                }
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// A message that is not a valid format string for its arguments is written as it is,
        /// followed by the arguments.
        /// </summary>
        private static string Format(string message, object[] args)
        {
            // With no arguments the message is not formatted, so literal braces in it need no
            // escaping.
            if (args is null || args.Length == 0)
                return message;

            try
            {
                // Invariant culture keeps numbers and dates the same whatever the device's
                // language; a null message becomes an empty template.
                return string.Format(CultureInfo.InvariantCulture, message ?? string.Empty, args);
            }
            catch (FormatException)
            {
                return message + " " + string.Join(", ", args);
            }
        }
    }
}
