// Stand-in for Syncfusion.Tools.Wpf (not served): the XAML namespace our XAML names maps to the stand-in's namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Tools.Controls")]
