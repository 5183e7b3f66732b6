// Stand-in for Syncfusion.Grid.Wpf (not served): our XAML names its namespace with clr-namespace.
using System.Reflection;

[assembly: AssemblyTitle("Syncfusion.Grid.Wpf (stand-in)")]
