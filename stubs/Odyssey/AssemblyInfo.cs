// Stand-in for the Odyssey WPF controls, written from PatternViewer's use of them.
using System.Windows;

// The control templates and the StatusBarBgBrush resource live in themes/generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
