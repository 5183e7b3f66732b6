/*
 * Declares an attribute that takes one string argument, which its constructor discards.
 */
namespace QualityControlOrdering
{
    using System;
    
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
