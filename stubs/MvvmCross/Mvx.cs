// Stand-in for MvvmCross (not served here): the static entry point and the small namespaces callers import.
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        /// <summary>The container made by setup; null before setup runs.</summary>
        public static IMvxIoCProvider IoCProvider { get; set; }
    }
}

namespace MvvmCross.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException(string message) : base(message) { }
        public MvxException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class MvxIoCResolveException : MvxException
    {
        public MvxIoCResolveException(string message) : base(message) { }
    }
}

namespace MvvmCross.Controls
{
    /// <summary>Marks a control that hosts a view model.</summary>
    public interface IMvxControl
    {
    }
}
