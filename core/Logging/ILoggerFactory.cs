/*
 * Hands out a logger for a name, such as a type or category.
 */
namespace LannoDor.Logging
{
    public interface ILoggerFactory
    {
        ILogger GetLogger(string name);
    }
}
