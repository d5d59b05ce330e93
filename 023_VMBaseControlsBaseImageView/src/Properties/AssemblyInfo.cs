using System.Windows;

// Generic.xaml in Themes/ holds the default styles of the controls in this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
