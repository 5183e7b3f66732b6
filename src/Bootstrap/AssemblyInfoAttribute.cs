/*
 * Attribute whose constructor accepts a string and stores nothing from it.
 */
using System;

namespace Bootstrap
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
