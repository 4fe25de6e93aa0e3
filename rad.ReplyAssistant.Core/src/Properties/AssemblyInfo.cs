using System.Windows;

// The default styles of the templated controls in UI.Components (those that set DefaultStyleKey)
// are in Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
