/*
 * Declares an attribute whose string constructor argument is discarded, not stored.
 */
using System;

namespace Infrastructure
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
