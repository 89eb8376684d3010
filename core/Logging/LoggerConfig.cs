using System;
using System.IO;

namespace LannoDor.Logging
{
    public static class LoggerConfig
    {
        /// <summary>
        /// The folder the log files go to: "Logs" under the app folder until overridden.
        /// </summary>
        public static string LogDirectory { get; private set; } = Path.Combine(AppContext.BaseDirectory, "Logs");

        /// <summary>
        /// Puts the log files in a "Logs" folder under the given data path, from the next line
        /// written on.
        /// </summary>
        public static void OverrideBaseDirectoryForLogs(string baseDirectory)
        {
            LogDirectory = Path.Combine(baseDirectory, "Logs");
        }
    }
}
