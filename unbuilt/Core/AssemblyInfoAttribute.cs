/*
 * Declares a custom attribute whose constructor takes a single string.
 */
using System;

namespace Core
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {

        }
    }
}
