/*
 * An attribute whose constructor accepts one string and stores nothing.
 */
using System;

namespace NormeRex.Desktop.Internal
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
