using System;
using System.IO;
using System.Reflection;

namespace NormeRex.Common.Desktop.ApplicationHelpers
{
    /// <summary>
    /// Helper methods for the resource system like reading embedded 
    /// resources.
    /// </summary>
    public static class ResourcesHelper
    {
        /// <summary>
        /// Given the name of an assembly and a resource within, 
        /// produce the resource result as a string.
        /// </summary>
        /// <param name="assemblyName">Name of the assembly to open</param>
        /// <param name="resourceName">
        /// Name of the resource within the assembly
        /// </param>
        public static string ReadFromResource(
            string assemblyName,
            string resourceName
            )
        {
            // Any failure, such as an assembly that cannot be loaded, is swallowed here, so
            // callers get an empty string rather than an exception.
            try
            {
                // Load an assembly
                var assembly = Assembly.Load(assemblyName);

                // Build the whole resource name
                resourceName = $@"{assemblyName}.{resourceName}";

                // Return a string of text from the resource
                using (var stream = assembly.GetManifestResourceStream(resourceName))
                {
                    // GetManifestResourceStream returns null when no resource has the combined
                    // name, which then falls through to the empty-string fallback.
                    if (stream != null)
                    {
                        // Disposing the reader also disposes the stream; the outer using then
                        // disposes it a second time, which streams allow.
                        using (var reader = new StreamReader(stream))
                        {
                            return reader.ReadToEnd();
                        }
                    }
                }

                // Fallback on empty string
                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
