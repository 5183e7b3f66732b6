/*
 * Builds Roslyn ScriptOptions that join fixed default references and imports with assemblies and
 * namespaces the caller supplies. Caller assemblies are resolved by name through an AssemblyLoader
 * and become file references. Names that are empty or fail to load are dropped without error.
 * Deriving from MarshalByRefObject lets callers in another application domain use this object
 * through a proxy.
 */
namespace Support
{
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.Scripting;
    using NormeRex.Data.Roslyn;
    using NormeRex.Scripting;
    using MarshalByRefObject = System.MarshalByRefObject;

    internal class
    ScriptLoaderProxy :
    MarshalByRefObject
    {
        private readonly AssemblyLoader
        loader;

        public
        ScriptLoaderProxy(AssemblyLoader loader)
        {
            this.loader = loader ??
            throw new
            System.ArgumentNullException(
                nameof(loader));
        }

        private AssemblyLoader
        Loader => loader;

        /// <summary>
        /// Built once per type and shared by every instance.
        /// </summary>
        private static readonly
        IEnumerable<MetadataReference>
        refs = ScriptingHostExtensions
               .ToMetadataReferences(
                   DefaultReferences
                   .Assemblies);

        public ScriptOptions
        CreateScriptOptions(
            IEnumerable<IScriptAssembly>
            items = null,

            IEnumerable<IScriptNamespace>
            spaces = null)
        {
            // Union drops duplicate strings, so a namespace already among the defaults is imported
            // only once.
            return
            ScriptOptions
            .Default
            .AddReferences(
                refs.Union(
                    ResolveWith(items)))
            .AddImports(
                DefaultReferences
                .Namespaces
                .Union(
                    GetNamespaceNames(
                        spaces)));
        }

        private IEnumerable<MetadataReference>
        ResolveWith(
            IEnumerable<IScriptAssembly>
            items)
        {
            // ToList runs the loader right away inside this call, not later when Roslyn enumerates
            // the references; null items give an empty list.
            return
            LoadReferences()
            .ToList();

            IEnumerable<MetadataReference>
            LoadReferences()
            {
                if (items is null)
                {
                    yield break;
                }

                foreach (var item in
                         items
                         .Where(
                             a => !string.IsNullOrEmpty(
                                 a.Name)))
                {
                    // A failed load skips that item silently; a loaded model's Path must name a
                    // file that CreateFromFile can read.
                    if (Loader.TryLoadAssembly(
                            item.Name,
                            out var model))
                    {
                        yield return
                        MetadataReference
                        .CreateFromFile(
                            model.Path,
                            MetadataReferenceProperties
                            .Assembly);
                    }
                }
            }
        }

        private static IEnumerable<string>
        GetNamespaceNames(
            IEnumerable<IScriptNamespace>
            spaces)
        {
            // A null spaces argument gives an empty sequence, and entries with empty names are
            // left out.
            return
            spaces?
            .Where(
                s => !string.IsNullOrEmpty(
                    s.Name))
            .Select(
                s => s.Name) ??
            Enumerable.Empty<string>();
        }
    }
}
