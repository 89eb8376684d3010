// Stand-in for MvvmCross (not served here): WPF presentation attributes (in .Views, which their users import).
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Presenters.Attributes;

namespace MvvmCross.Platforms.Wpf.Views
{
    /// <summary>Shown inside the main window.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxContentPresentationAttribute : MvxBasePresentationAttribute, IMvxWpfPresentationAttribute
    {
    }

    /// <summary>Shown in its own window.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxWindowPresentationAttribute : MvxBasePresentationAttribute, IMvxWpfPresentationAttribute
    {
        public string Identifier { get; set; }
        public bool Modal { get; set; }
    }
}

namespace MvvmCross.Platforms.Wpf.Presenters.Attributes
{
    /// <summary>Implemented by the WPF presentation attributes.</summary>
    public interface IMvxWpfPresentationAttribute
    {
    }
}
