/*
 * Assembly-level attribute whose constructor takes one string and keeps nothing of it.
 */
using System;

namespace AssemblyMetadata
{
	[AttributeUsage(AttributeTargets.Assembly)]
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
