/*
 * Holds a fixed release date and an attribute type whose constructor ignores its string argument.
 */
using System;
using System.Runtime.CompilerServices;

namespace Build
{
	internal static class ReleaseInfo
	{
		public static readonly DateTime ReleaseDate = new DateTime(2024, 6, 27);
	}

	internal class AssemblyInfoAttribute: Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
