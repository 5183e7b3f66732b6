using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using NormeRex.PlugIns;

namespace NormeRex.ImportMethods.Custom
{
    /// <summary>
    ///   Responsible for loading import methods and import methods parameters.<br />
    /// </summary>
    [Serializable]
    internal class CustomImportMethodProvider : MarshalByRefObject
    {
        private const string CustomFolderName = "Custom";

        private const string CustomImportAssemblyExtension = ".dll";

        private readonly String _customMethodsFolder;

        /// <summary>
        /// Plugins are looked up in the Custom folder next to this assembly. The constructor throws
        /// if that location cannot be resolved.
        /// </summary>
        public CustomImportMethodProvider()
        {
            var dir = Path.GetDirectoryName(typeof(CustomImportMethodProvider).Assembly.Location);
            if (String.IsNullOrEmpty(dir))
            {
                throw new ArgumentNullException();
            }
            this._customMethodsFolder = Path.Combine(dir, CustomFolderName);
        }

        /// <summary>
        /// Gets the foreign import method full path.
        /// </summary>
        /// <param name="methodName">Name of the method.</param>
        /// <returns>The full path to the import method.</returns>
        public string GetImportMethodFullPath(string methodName)
        {
            return Path.Combine(this._customMethodsFolder, methodName);
        }

        /// <summary>
        /// Gets all import methods currently installed.
        /// </summary>
        /// <returns>The full file paths to the import methods.</returns>
        public IEnumerable<String> GetImportMethods()
        {
            return Directory.GetFiles(this._customMethodsFolder,
                                      String.Concat("*", CustomImportAssemblyExtension), SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        /// Gets an import method from the the supplied assembly.
        /// </summary>
        /// <param name="assemblyPath">The assembly path.</param>
        /// <returns>An IImportMethodCustom object constructed from the selected assembly</returns>
        public IImportMethodCustom GetImportMethod(String assemblyPath)
        {
            try
            {
                Type interfaceType = typeof(IImportMethodCustom);
                // Only the first type implementing the interface is used, and the assembly is then
                // loaded again through the plugin factory to create the instance.
                Type concreteImportMethodType =
                    Assembly.LoadFile(assemblyPath)
                        .GetTypes()
                        .FirstOrDefault(type => type.DoesTypeSupportInterface(interfaceType));

                return concreteImportMethodType != null
                           ? PlugInFactory.LoadAndCreatePlugIn<IImportMethodCustom>(assemblyPath,
                                                                                    concreteImportMethodType.FullName)
                           : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
