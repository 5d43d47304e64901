// Stand-in for MahApps.Metro (own code written from this project's callers): XAML namespace and theme info.
using System.Windows;

[assembly: System.Windows.Markup.XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
