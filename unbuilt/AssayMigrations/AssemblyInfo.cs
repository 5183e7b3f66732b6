using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyVersion("10.4.140.983")]
[assembly: AssemblyCulture("")]
[assembly: AssemblyTitle("NormeRex.Desktop.Migration")]
[assembly: AssemblyProduct("NormeRex.Desktop.Migration")]
[assembly: AssemblyCopyright("\u00A9 Copyright 2024")]
[assembly: Guid("1e0a34f1-9cad-11ef-954d-0050569f7cb0")]
