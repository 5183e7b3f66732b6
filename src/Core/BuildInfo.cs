/*
 * Declares a fixed build date and an attribute type that takes one string argument.
 */
using System;

namespace Core
{
	internal static class BuildInfo
	{
		public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
	}

	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
