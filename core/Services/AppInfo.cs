using System.Reflection;

namespace LannoDor.Services
{
    /// <summary>
    /// The app as the services it signs in to know it.
    /// </summary>
    public class AppInfo
    {
        private AppInfo(string appName)
        {
            AppName = appName;
        }

        public static AppInfo App { get; } = new AppInfo("LannoDor");

        public string AppName { get; }

        /// <summary>
        /// The running app's version: its start assembly's.
        /// </summary>
        public Version Version { get; } = Assembly.GetEntryAssembly()?.GetName().Version;
    }
}
