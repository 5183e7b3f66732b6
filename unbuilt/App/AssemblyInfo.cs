#pragma warning disable
[assembly: System.Reflection.AssemblyTitle("NormeRexConstants")]
[assembly: System.Reflection.AssemblyDescription("This is a library containing definitions used by other products within the NormeRex software suite.")]
[assembly: System.Reflection.AssemblyConfiguration("Release")]
[assembly: System.Reflection.AssemblyCompany("Dalsalix Corporation")]
[assembly: System.Reflection.AssemblyProduct("normeRex Desktop")]
[assembly: System.Reflection.AssemblyCopyright("Copyright © Dalsalix Corporation 2007-2024")]
[assembly: System.Reflection.AssemblyTrademark("")]
[assembly: System.Reflection.AssemblyCulture("")]
[assembly: System.Runtime.InteropServices.ComVisible(false)]
[assembly: System.CLSCompliant(true)]
[assembly: System.Security.AllowPartiallyTrustedCallers()]
[assembly: System.Reflection.AssemblyFileVersion("10.4.140.983")]
[assembly: System.Reflection.AssemblyVersion("10.4.140.983")]

namespace App {
	internal static class BuildInfo { public static readonly System.DateTime BuildDate = new System.DateTime(2024, 6, 27); }

	[global::System.AttributeUsage(global::System.AttributeTargets.Assembly, AllowMultiple = true, Inherited = false)]
	internal class AssemblyInfoAttribute : global::System.Attribute
	{
		public AssemblyInfoAttribute(string str) { }
	}
}
