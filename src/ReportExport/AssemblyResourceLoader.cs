/*
 * Opens embedded manifest resources from assemblies already loaded in the current AppDomain,
 * taking the assembly's simple name from the resource name itself; a missing assembly, a missing
 * resource or an unparsable name each raise ArgumentException.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ReportExport
{
    internal static class AssemblyResourceLoader
    {
        /// <summary>
        /// Searches only assemblies already loaded, without loading any; returns null when none
        /// matches, and SingleOrDefault throws if two loaded assemblies share the simple name.
        /// </summary>
        internal static System.Reflection.Assembly FindAssembly(string assemblyName) => AppDomain.CurrentDomain.GetAssemblies().SingleOrDefault(delegate (Assembly x)
        {
            return x.GetName().Name == assemblyName;
        });

        internal static Stream OpenResourceStream(string resourceName)
        {
            if (resourceName == null)
            {
                throw new ArgumentNullException("resourceName");
            }

            string assemblyDLLName = ResourceStreamNamePart(resourceName);
            var hostingAssembly = AssemblyResourceLoader.FindAssembly(assemblyDLLName);
            if (hostingAssembly == null)
            {
                throw new ArgumentException("Could not find loaded assembly " + assemblyDLLName);
            }
            Stream resourceStream = hostingAssembly.GetManifestResourceStream(resourceName);
            if (resourceStream == null)
            {
                throw new ArgumentException("Could not find ManifestResourceStream with name " + resourceName);
            }
            return resourceStream;
        }

        private static string ResourceStreamNamePart(string resourceName)
        {
            // The greedy prefix must be followed by two more dot-separated parts, so the name is
            // everything before the last two segments: "My.Lib.Images.logo.png" gives
            // "My.Lib.Images", and a name with fewer than two dots fails.
            Regex nameRegex = new Regex(@"^.+(?=\..+(\..+))", RegexOptions.IgnoreCase);
            Match match = nameRegex.Match(resourceName);
            if (match.Success)
            {
                return match.Value;
            }
            throw new ArgumentException("No assembly name in resource with name \"" + resourceName + "\".  Expected format is AssemblyName.ResourceName.extension");
        }
    }
}
