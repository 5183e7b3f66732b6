/*
 * Records what is needed to identify a created plug-in instance and recreate it later: its
 * assembly path, the runtime type's full name, and its Method, Priority and IsFallback values. The
 * provider's Create uses AssemblyPath and TypeName.
 */
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.ImportMethod;
using System;

namespace NormeRex.Desktop.DataImport
{
    [Serializable]
    internal class ImportMethodRef : IImportMethodRef
    {
        public ImportMethodRef(string assemblyPath, IImportMethod method)
        {
            AssemblyPath = assemblyPath;
            TypeName = method.GetType().FullName;
            Method = method.Method;
            Priority = method.Priority;
            IsFallback = method.IsFallback;
        }

        public string AssemblyPath { get; }

        public string TypeName { get; }

        public Data.Xml.ImportMethod Method { get; }

        public int Priority { get; }

        public bool IsFallback { get; }

        public override string ToString()
        {
            return $"{Method}({AssemblyPath})";
        }
    }
}
