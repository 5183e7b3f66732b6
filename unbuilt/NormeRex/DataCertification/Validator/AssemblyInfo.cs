using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

[assembly: AssemblyTitle("NormeRex.DataCertification.Validator")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("a3acad56-b8bd-49a0-879b-de0929e5920f")]
[assembly: AssemblyCompany("NormeRex")]
[assembly: AssemblyProduct("NormeRex.DataCertification.Validator")]
[assembly: AssemblyCopyright("Copyright © NormeRex 2018")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: AssemblyVersion("1.0.0.2")]
[assembly: AssemblyFileVersion("1.0.0.2")]
[assembly: TargetFramework(".NETFramework,Version=v4.0", FrameworkDisplayName=".NET Framework 4")]
