using System.Windows;

// The default styles of ExpanderButton, DorderixMenuItem and DorderixScrollViewer are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
