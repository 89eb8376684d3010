namespace LannoDor.Logging
{
    public static class LoggerFactoryExtensions
    {
        /// <summary>
        /// The logger is named after the type's short name.
        /// </summary>
        public static ILogger GetLogger<T>(this ILoggerFactory factory) => factory.GetLogger(typeof(T).Name);

        /// <summary>
        /// For code that has no factory at hand; the logger writes to the same files.
        /// </summary>
        public static ILogger GetLogger(string name) => new Logger(name);
    }
}
