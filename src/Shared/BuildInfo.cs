/*
 * Holds a fixed build date and an attribute whose string argument is not stored.
 */
using System;

namespace Shared
{
	static class BuildInfo
	{
		public readonly static DateTime BuildDate = new DateTime(2024, 6, 27);
	}
	class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
