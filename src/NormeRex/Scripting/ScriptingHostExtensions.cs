/*
 * Helpers that turn assemblies into Roslyn metadata references and turn an AssemblyName's CodeBase
 * into a local file path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Scripting;

namespace NormeRex.Scripting
{
    public static class ScriptingHostExtensions
    {
        internal static IEnumerable<MetadataReference> ToMetadataReferences(this IEnumerable<Assembly> assemblies)
        {
            // A null sequence gives an empty one; the Select is lazy, so CreateFromFile runs for
            // each assembly only when the result is enumerated.
            return assemblies?.Select(assembly => MetadataReference.CreateFromFile(assembly.Location, default(MetadataReferenceProperties))) ?? Enumerable.Empty<MetadataReference>();
        }

        public static string GetLocalPath(this AssemblyName assemblyName)
        {
            // Parses the CodeBase as a URI and returns its LocalPath, giving null when CodeBase is
            // null or empty.
            return !string.IsNullOrEmpty(assemblyName.CodeBase) ? new Uri(assemblyName.CodeBase).LocalPath : null;
        }
    }
}
