/*
 * Attribute that takes one string argument; its constructor discards the argument and stores
 * nothing.
 */
namespace AssayMigrations
{
    using System;

    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
