/*
 * Builds, once at construction, a catalog of import method references keyed by Method, and later
 * turns a reference back into a live plug-in. Loading runs through an ImportMethodLoader reached
 * via the proxy factory. Each dll in the configured folder, followed by this library itself, is
 * handed to that loader, and the references it returns are grouped by Method. The indexer and
 * Enumerate only read that dictionary. Create asks the plug-in factory to load the type named by a
 * reference from its assembly path.
 */
using ImportSupport;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NormeRex.Desktop.DataImport
{
    /// <summary>
    /// Marked serializable; the executor passes this object among the constructor arguments of the
    /// proxied ImportHost.
    /// </summary>
    [Serializable]
    public class ImportMethodProvider : IImportMethodProvider
    {
        public ImportMethodProvider(INormeRexDesktopLocations locations, IProxyFactory proxyFactory, IPlugInFactory plugInFactory, ILog log)
        {
            if (locations == null)
            {
                throw new ArgumentNullException(nameof(locations));
            }

            Folder = locations.ImportMethodsFolderPath;
            ProxyFactory = proxyFactory ?? throw new ArgumentNullException(nameof(proxyFactory));
            PlugInFactory = plugInFactory ?? throw new ArgumentNullException(nameof(plugInFactory));
            Log = log ?? throw new ArgumentNullException(nameof(log));

            // Loading happens once here; plug-ins added to the folder later are not seen by this
            // instance. When two plug-ins report the same Method, the first one found is kept.
            Methods = this
                .LoadMethodRefs()
                .GroupBy(c => c.Method)
                .ToDictionary(g => g.Key, g => g.First());
        }

        private IProxyFactory ProxyFactory { get; }

        private IPlugInFactory PlugInFactory { get; }

        private ILog Log { get; }

        private string Folder { get; }

        /// <summary>
        /// GroupBy keeps the order of first appearance, so a folder plug-in wins over a built-in
        /// with the same Method: if A.dll and this library both report Cells, A.dll's reference is
        /// stored.
        /// </summary>
        private Dictionary<Data.Xml.ImportMethod, ImportMethodRef> Methods { get; }

        public bool IsEmpty => !Methods.Any();

        public IImportMethodRef this[Data.Xml.ImportMethod method]
        {
            get
            {
                // An unknown method yields null rather than throwing, so callers must check the
                // result.
                return Methods.TryGetValue(method, out var result) ? result : null;
            }
        }

        public IEnumerable<IImportMethodRef> Enumerate()
        {
            return Methods.Values;
        }

        private ImportMethodRef[] LoadMethodRefs()
        {
            return this.Enumerate(Files);
        }

        private ImportMethodRef[] Enumerate(string[] filePaths)
        {
            using (var proxy = this.CreateProxy())
            {
                // ToArray forces every load while the proxy is still alive; a lazy SelectMany
                // would run after the using block had disposed it.
                return filePaths.SelectMany(c => proxy.Instance.LoadImportMethods(c)).ToArray();
            }
        }

        private IProxy<ImportMethodLoader> CreateProxy()
        {
            return ProxyFactory.Create<ImportMethodLoader>(null, new object[] { PlugInFactory, Log });
        }

        private string[] Files
        {
            get
            {
                // A missing folder yields no files of its own. The built-in methods (Direct, Cells, Custom, Event)
                // are compiled into this library, which is scanned after the folder's files.
                return (Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.dll") : Array.Empty<string>())
                    .Append(typeof(ImportMethodProvider).Assembly.Location).ToArray();
            }
        }

        public IImportMethod Create(IImportMethodRef methodRef)
        {
            return PlugInFactory.LoadAndCreatePlugIn<IImportMethod>(methodRef.AssemblyPath, methodRef.TypeName);
        }
    }
}
