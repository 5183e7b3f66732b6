/*
 * Declares an attribute whose string constructor argument is accepted and then discarded.
 */
using System;

using System.Diagnostics.CodeAnalysis;



namespace App.LaunchArguments
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }

}
