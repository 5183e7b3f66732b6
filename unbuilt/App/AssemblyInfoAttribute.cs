/*
 * Sets the assembly and file versions and declares an internal attribute that takes one string.
 */
using System;
using System.Reflection;
using System.Resources;

[assembly: AssemblyVersion("10.4.140.983")]
[assembly: AssemblyFileVersion("10.4.140.983")]

namespace App {

    internal class AssemblyInfoAttribute : System.Attribute {

        public AssemblyInfoAttribute(string str) { }
    }
}
