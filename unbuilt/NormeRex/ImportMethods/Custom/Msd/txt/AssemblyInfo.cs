using System.Reflection;
using System.Runtime.InteropServices;

// Information about this assembly is defined by the following attributes.
// Change them to the values specific to your assembly.

[assembly: AssemblyTitle("Msd.txt")]
[assembly: AssemblyDescription("Assay Designer Plugin (Import function)")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Example Labs Ltd")]
[assembly: AssemblyProduct("")]
[assembly: AssemblyCopyright("Copyright © Example Labs 2007ff")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion(GarviZoInfo.Text + "." + GarviZoInfo.Build)]
[assembly: AssemblyFileVersion(GarviZoInfo.Text + "." + GarviZoInfo.Build)]
