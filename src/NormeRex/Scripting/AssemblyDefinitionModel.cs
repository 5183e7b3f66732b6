/*
 * Describes one referenced assembly, built either from a Mono.Cecil module or from a reflection
 * AssemblyName, as an immutable value. Both factory methods return null for null input, so callers
 * must check the result. Equality and the hash code use only Path, DisplayName and Version, so two
 * models that differ only in FullName or IsGac count as equal and can share a slot in a set or
 * dictionary.
 */
using System;
using System.IO;
using Mono.Cecil;

namespace NormeRex.Scripting
{
    public class AssemblyDefinitionModel : IEquatable<AssemblyDefinitionModel>
    {
        /// <summary>
        /// Full file path as given by the source; may be null when built from an AssemblyName whose
        /// CodeBase is empty.
        /// </summary>
        private readonly string path;
        private readonly string displayName;
        private readonly Version version;
        /// <summary>
        /// Holds the assembly's full identity for GAC modules, but the file name again for other
        /// Cecil modules.
        /// </summary>
        private readonly string fullName;
        private readonly bool isGac;

        private AssemblyDefinitionModel(string path, string displayName, string fullName, Version version, bool isGac)
        {
            this.path = path;
            this.displayName = displayName;
            this.version = version;
            this.fullName = fullName;
            this.isGac = isGac;
        }

        public string Path => path;

        public string DisplayName => displayName;

        public Version Version => version;

        public string FullName => fullName;

        public string FileName => System.IO.Path.GetFileName(Path);

        public bool IsGac => isGac;

        /// <summary>
        /// The GAC check is done once here and stored, so IsGac never touches the disk later.
        /// </summary>
        public static AssemblyDefinitionModel CreateFromModuleDefinition(ModuleDefinition definition)
        {
            if (definition == null)
            {
                return null;
            }

            bool isGac = RoslynHelpers.IsGacAssembly(definition.FileName);

            // Only when the helper reports a GAC assembly does FullName take the assembly
            // identity; otherwise it repeats the file name.
            return new AssemblyDefinitionModel(definition.FileName, definition.Assembly.Name.Name, isGac ? definition.Assembly.FullName : definition.FileName, definition.Assembly.Name.Version, isGac);
        }

        public static AssemblyDefinitionModel CreateFromAssemblyName(System.Reflection.AssemblyName assemblyName)
        {
            if (assemblyName == null)
            {
                return null;
            }

            // IsGac is always false on this path, and Path comes from the CodeBase through
            // GetLocalPath.
            return new AssemblyDefinitionModel(assemblyName.GetLocalPath(), assemblyName.Name, assemblyName.FullName, assemblyName.Version, false);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AssemblyDefinitionModel);
        }

        /// <summary>
        /// Mixes the same three fields Equals compares, each step multiplying by 397 and XORing the
        /// next hash, with null fields adding 0; unchecked lets the multiplication wrap instead of
        /// throwing on overflow.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var result = (Path != null ? Path.GetHashCode() : 0);
                result = (result * 397) ^ (DisplayName != null ? DisplayName.GetHashCode() : 0);
                result = (result * 397) ^ (Version != null ? Version.GetHashCode() : 0);
                return result;
            }
        }

        /// <summary>
        /// Compares Path and DisplayName ordinally and Version by value, matching GetHashCode.
        /// </summary>
        public bool Equals(AssemblyDefinitionModel other)
        {
            return string.Equals(Path, other?.Path) && string.Equals(DisplayName, other?.DisplayName) && object.Equals(Version, other?.Version);
        }
    }
}
