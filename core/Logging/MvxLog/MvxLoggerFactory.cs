using Microsoft.Extensions.Logging;

namespace LannoDor.Logging.MvxLog
{
    /// <summary>
    /// Creates its loggers through the last provider added, by default an MvxLoggerProvider.
    /// </summary>
    public class MvxLoggerFactory : Microsoft.Extensions.Logging.ILoggerFactory
    {
        private ILoggerProvider _provider = new MvxLoggerProvider();

        public void AddProvider(ILoggerProvider provider)
        {
            _provider = provider;
        }

        public Microsoft.Extensions.Logging.ILogger CreateLogger(string categoryName) => _provider.CreateLogger(categoryName);

        public void Dispose()
        {
            _provider.Dispose();
        }
    }
}
