// Stand-in for MvvmCross (not served here): the default logger taken from the registered MEL factory.
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace MvvmCross.Logging;

public static class MvxLogHost
{
    private static ILogger _default;
    private static object _defaultSource;

    /// <summary>A logger from the container's MEL ILoggerFactory; a no-op logger until one is registered.</summary>
    public static ILogger Default
    {
        get
        {
            var ioc = Mvx.IoCProvider;
            if (_default == null || !ReferenceEquals(ioc, _defaultSource))
            {
                _defaultSource = ioc;
                _default = Create("Default");
            }
            return _default ?? NullLogger.Instance;
        }
    }

    public static ILogger GetLog(string categoryName) => Create(categoryName) ?? NullLogger.Instance;

    public static ILogger GetLog<T>() => GetLog(typeof(T).FullName);

    private static ILogger Create(string categoryName) =>
        Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve<ILoggerFactory>(out var factory) ? factory.CreateLogger(categoryName) : null;
}
