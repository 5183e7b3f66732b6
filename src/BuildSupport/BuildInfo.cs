/*
 * Holds a fixed build date and defines an attribute whose constructor takes a string but keeps
 * nothing from it.
 */
using System;
using global::System.Reflection;
using global::System.Runtime.CompilerServices;
using global::System.Diagnostics;
using global::System;


#pragma warning disable

namespace BuildSupport
{
    static class BuildInfo 
    {
        public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
    }

    class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute (string str)
		{
		}
	}
}

#pragma warning restore
