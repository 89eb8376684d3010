// Stand-in for MvvmCross (not served here): the XAML namespace of the WPF views.
using System.Windows.Markup;

[assembly: XmlnsDefinition(MvvmCross.Platforms.Wpf.MvxWpfXmlns.Uri, "MvvmCross.Platforms.Wpf.Views")]

namespace MvvmCross.Platforms.Wpf
{
    public static class MvxWpfXmlns
    {
        public const string Uri = "http://www.mvvmcross.com/";
    }
}
