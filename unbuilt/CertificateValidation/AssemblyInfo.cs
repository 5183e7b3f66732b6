using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

[assembly:CertificateValidation.AssemblyInfoAttribute(""+B.BuildData.EC+" "+B.BuildData.ED+"")]
[assembly: AssemblyTitle(""+B.BuildData.EC+" "+B.BuildData.EF+"")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany(""+B.BuildData.EC+" "+B.BuildData.EG+" "+B.BuildData.EH+"")]
[assembly: AssemblyProduct("")]
[assembly: AssemblyCopyright("Copyright "+B.BuildData.EH+" "+B.BuildData.EC+" "+B.BuildData.EG+"")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: ComVisible(false)]

[assembly: ThemeInfo(
    ResourceDictionaryLocation.None, //where theme specific resource dictionaries are located
    //(used if a resource is not found in the page, 
    // or application resource dictionaries)
    ResourceDictionaryLocation.SourceAssembly //where the generic resource dictionary is located
    //(used if a resource is not found in the page, 
    // app, or any theme specific resource dictionaries)
)]
