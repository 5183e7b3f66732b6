/*
 * Declares an attribute whose constructor accepts a string but stores nothing.
 */
using System;

namespace Utilities
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
