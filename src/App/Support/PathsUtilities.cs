/*
 * Declares an attribute whose constructor ignores its string, plus a fixed build date.
 */
using System;

#pragma warning disable 1591 // Missing XML comments

namespace App.Support
{
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str) { }
	}

	internal static class BuildInfo
	{
		public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
	}
}
