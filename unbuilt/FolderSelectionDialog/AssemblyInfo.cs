using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;

// General Information about an assembly is controlled through the following
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("NormeRex.Desktop.FileDialog")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Example Labs")]
[assembly: AssemblyProduct("NormeRex.Desktop.FileDialog")]
[assembly: AssemblyCopyright("Copyright © 2010 - 2024, All rights reserved.")]
[assembly: AssemblyTrademark("Copyright © 2010 - 2024, All rights reserved.")]
[assembly: AssemblyCulture("")]

// Setting ComVisible to false makes the types in this assembly not visible
// to COM components.  If you need to access a type in this assembly from
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

[assembly: AssemblyVersion("10.4.140.983")]
[assembly: AssemblyFileVersion("10.4.140.983")]
