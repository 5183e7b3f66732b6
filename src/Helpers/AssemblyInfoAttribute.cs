/*
 * An attribute that is applied with a single string argument.
 */
using System;

namespace Helpers {
    internal class AssemblyInfoAttribute : Attribute {

        public AssemblyInfoAttribute(string str) {
        }
    }
}
