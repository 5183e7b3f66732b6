/*
 * Attribute taking one string argument that it discards without storing.
 */
using System;

namespace Helpers
{
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
