/*
 * Loads .NET assemblies with Mono.Cecil and turns them into AssemblyDefinitionModel objects,
 * either for one assembly, for its namespaces, or for its whole tree of local references. Every
 * lookup goes through GetModuleDefinition. That method tries the string as a path, then as an
 * assembly name for Cecil's resolver, then as a GAC path, then as a file in the installation
 * folder. Each call opens its own modules and disposes them once the needed data has been taken
 * out.
 */
using Mono.Cecil;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace NormeRex.Scripting
{
    public class AssemblyLoader
    {
        private readonly INormeRexDesktopLocations _locations;
        private readonly ILog _logger;

        public AssemblyLoader(INormeRexDesktopLocations locations, ILog logger)
        {
            _locations = locations ?? throw new ArgumentNullException(nameof(locations));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        private INormeRexDesktopLocations Locations => _locations;
        private ILog Logger => _logger;

        public bool TryLoadAssembly(string assemblyName, out AssemblyDefinitionModel result)
        {
            // The module is disposed when this block ends, so the model must be built inside it; a
            // null module from a failed lookup is passed on to CreateFromModuleDefinition as it
            // is.
            using (var ModuleDefinition = GetModuleDefinition(assemblyName))
            {
                result = AssemblyDefinitionModel.CreateFromModuleDefinition(ModuleDefinition);

                return (result != null);
            }
        }

        public AssemblyDefinitionModel[] GetReferencedAssembliesRecursive(string path)
        {
            return GetReferencedAssembliesRecursive(path, new HashSet<string>(StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The ancestors set holds full paths on the current descent chain only, added before the
        /// children are visited and removed afterwards, so a cycle such as A→B→A stops. An assembly
        /// reached by two branches is listed again: if A references B and C and B references C, the
        /// result is B, C, then C from B's walk.
        /// </summary>
        private AssemblyDefinitionModel[] GetReferencedAssembliesRecursive(string path, HashSet<string> ancestors)
        {
            // Assemblies in the GAC are not expanded.
            if (RoslynHelpers.IsGacAssembly(path))
            {
                return Array.Empty<AssemblyDefinitionModel>();
            }

            var assemblies = new List<AssemblyDefinitionModel>(GetReferencedAssemblies(path));
            if (!assemblies.Any())
            {
                return Array.Empty<AssemblyDefinitionModel>();
            }

            // Children are copied first because the loop appends to assemblies, and walking the
            // growing list would visit the appended descendants again.
            var children = assemblies.ToArray();
            var key = Path.GetFullPath(path);
            ancestors.Add(key);
            for (int assemblyIndex = 0; assemblyIndex < children.Length; assemblyIndex++)
            {
                var child = children[assemblyIndex];
                if (!ancestors.Contains(Path.GetFullPath(child.Path)))
                {
                    assemblies.AddRange(GetReferencedAssembliesRecursive(child.Path, ancestors));
                }
            }
            ancestors.Remove(key);

            return assemblies.ToArray();
        }

        public IEnumerable<string> GetAssemblyNamespaces(string path, string[] ignoredNamespaces)
        {
            // A namespace is kept only if it is non-empty, starts with a letter and is absent from
            // ignoredNamespaces, using case-sensitive equality; types in the global namespace have
            // an empty namespace and drop out.
            bool isNotIgnored(string s) => !string.IsNullOrEmpty(s) && Regex.IsMatch(s, @"^[a-zA-z]") && !ignoredNamespaces.Contains(s);

            using (var module = GetModuleDefinition(path))
            {
                if (module == null)
                {
                    return Enumerable.Empty<string>();
                }

                var namespaces =
                    module.Types
                        .Select(type => type.Namespace)
                        .Where(isNotIgnored)
                        .Distinct();

                // The query is materialized here, because a lazy sequence would only enumerate the
                // module's types after the using block has disposed the module.
                return namespaces.ToArray();
            }
        }

        private List<AssemblyDefinitionModel> GetReferencedAssemblies(string topLevelAssembly)
        {
            ModuleDefinition module = null;
            try
            {
                module = GetModuleDefinition(topLevelAssembly);

                var assemblies = new List<AssemblyDefinitionModel>();

                if ((module == null) || RoslynHelpers.IsGacAssembly(module.FileName))
                {
                    return assemblies;
                }

                // Only files in the module's own directory are candidates; a reference found only
                // elsewhere is skipped.
                var entries = System.IO.Directory.EnumerateFiles(Path.GetDirectoryName(module.FileName)).ToArray();

                foreach (var assemblyName in module.AssemblyReferences)
                {
                    // A file matches when its name without extension equals the reference name,
                    // ignoring case and with any extension, and it is not the top-level file
                    // itself; the first match in enumeration order is used.
                    var model =
                        entries
                            .FirstOrDefault(
                                (name) =>
                                    string.Equals(Path.GetFileNameWithoutExtension(name), assemblyName.Name, StringComparison.OrdinalIgnoreCase)
                                    &&
                                    !string.Equals(Path.GetFileName(name), Path.GetFileName(topLevelAssembly), StringComparison.OrdinalIgnoreCase));

                    if (model != null)
                    {
                        using (var definition = GetModuleDefinition(model))
                        {
                            if (definition != null)
                            {
                                assemblies.Add(AssemblyDefinitionModel.CreateFromModuleDefinition(definition));
                            }
                        }
                    }
                }

                return assemblies;
            }
            finally
            {
                // Disposes the top-level module; the referenced ones are disposed once their
                // models are built.
                module?.Dispose();
            }
        }

        /// <summary>
        /// Returns the first module that loads from the four sources in order, or null for null or
        /// empty input; the caller owns the returned module and disposes it.
        /// </summary>
        private ModuleDefinition GetModuleDefinition(string assemblyName)
        {
            if (string.IsNullOrEmpty(assemblyName))
            {
                return null;
            }

            if (TryGetModuleDefinition(Path.GetFullPath(assemblyName), out var module))
            {
                return module;
            }

            var definition = GetModuleDefinitionFromAssemblyName(assemblyName);
            if (definition != null)
            {
                return definition;
            }

            if (TryGetModuleDefinition(RoslynHelpers.GetGacAssemblyPath(assemblyName), out module))
            {
                return module;
            }

            if (TryGetModuleDefinition(Path.Combine(Locations.InstallationFolder, assemblyName), out module))
            {
                return module;
            }

            return null;
        }

        private static ModuleDefinition GetModuleDefinitionFromAssemblyName(string assemblyName)
        {
            try
            {
                var assembly = new DefaultAssemblyResolver().Resolve(AssemblyNameReference.Parse(assemblyName));

                return (assembly == null ? null : assembly.MainModule);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns false both for a missing file and for one Cecil cannot read, so
        /// GetModuleDefinition falls through to its next source.
        /// </summary>
        private static bool TryGetModuleDefinition(string path, out ModuleDefinition module)
        {
            module = null;

            if (!System.IO.File.Exists(path))
            {
                return false;
            }

            try
            {
                module = ModuleDefinition.ReadModule(path);
                return (module != null);
            }
            catch
            {
                return false;
            }
        }
    }
}
