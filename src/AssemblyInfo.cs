using System.Windows;

// Default control templates come from Themes/Generic.xaml in this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
