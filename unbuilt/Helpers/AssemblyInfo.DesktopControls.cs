/*
 * Declares an empty marker attribute applied to the assembly, plus a fixed build date constant.
 */
using System;
using System.CodeDom.Compiler;
using Helpers;

[assembly: AssemblyInfo("")]
[assembly: GeneratedCode("Assembly", "10.4.140.983")]

namespace Helpers
{
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
	internal static class BuildInfo
	{
		public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
	}
}
