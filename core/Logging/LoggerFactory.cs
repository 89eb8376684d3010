/*
 * Creates a new Logger per call; all of them share one daily file.
 */
namespace LannoDor.Logging
{
    public class LoggerFactory : ILoggerFactory
    {
        public ILogger GetLogger(string name) => new Logger(name);
    }
}
