using System.Reflection;
using System.Runtime.CompilerServices;
[assembly: AssemblyTitle("NormeRex.PlugIns.Transforms")]
[assembly: AssemblyCompany("NormeRex")]
[assembly: AssemblyProduct("NormeRex")]
[assembly: AssemblyCopyright("Copyright © NormeRex 2017-2024")]
[assembly: AssemblyVersion("10.4.140.983")]
[assembly: AssemblyFileVersion("10.4.140.983")]
[assembly: Core.AssemblyInfo("248849f6a10e2aca856bb9d16a50159a2_" + "NormeRex.PlugIns.Transforms")]
namespace Core {
    static class BuildInfo {public static readonly System.DateTime BuildDate = new System.DateTime(2024, 6, 27);}
    class AssemblyInfoAttribute:System.Attribute {public AssemblyInfoAttribute(string str) {}}}
