// Stand-in for Microsoft.Xaml.Behaviors.Wpf: maps the behaviors XAML namespace to this assembly.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]
