/*
 * Defines an attribute that accepts a string argument and discards it.
 */
using System;
using System.Windows;

namespace LayoutGridPopups
{
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{ }
	}
}
