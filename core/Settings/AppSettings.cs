namespace LannoDor.Settings
{
    /// <summary>
    /// The app's settings. The service address can be changed with the LANNODOR_SERVICE_URL
    /// environment variable; it defaults to the stand-in service on the loopback address.
    /// </summary>
    public class AppSettings
    {
        public const string DefaultServiceBaseAddress = "http://127.0.0.1:5080";

        public string ServiceBaseAddress { get; set; } =
            System.Environment.GetEnvironmentVariable("LANNODOR_SERVICE_URL") ?? DefaultServiceBaseAddress;

        public AppEnvironment Environment { get; set; } = AppEnvironment.DotNet;

        /// <summary>
        /// Sentry DSN of the WPF app; empty disables Sentry.
        /// </summary>
        public string SentryDNSWPF { get; set; } = string.Empty;
    }
}
