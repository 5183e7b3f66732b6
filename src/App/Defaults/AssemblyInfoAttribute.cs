/*
 * Defines an internal attribute whose constructor takes one string and keeps no state.
 */
using System;

namespace App.Defaults
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
