using System;

// ReSharper disable once CheckNamespace

namespace Metadata {
    internal class AssemblyInfoAttribute : Attribute {
        public AssemblyInfoAttribute(string str) {
        }
    }
}
