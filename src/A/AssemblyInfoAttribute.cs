using System;

namespace A
{
    /// <summary>
    /// Attribute whose constructor ignores its argument, so applying it records only the
    /// attribute's presence on the target.
    /// </summary>
    class AssemblyInfoAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyInfoAttribute"/> class.
        /// </summary>
        /// <param name="str">The string.</param>
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
