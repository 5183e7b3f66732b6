namespace FolderPoll {
    using System;
    using System.IO;
    using System.Linq;
    using System.Collections.Generic;
    using System.Reflection;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.External;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.Configuration;
    using FolderPollConfiguration = NormeRex.Desktop.FolderPoll.FolderPollConfiguration;

    /// <summary>
    /// Represents an application domain outside the folder polling service process used to execute
    /// sensitive operations without keeping assembly files locked.
    ///
    /// NOTE: do not pass plug-ins to this type but rather their assembly locations.
    /// </summary>
    internal class ConfiguratorProxy : MarshalByRefObject, IDisposable {
        private const string CommonAssemblyFileName = "NormeRex.Common.dll";
        private const string CoreAssemblyFileName = "FolderPoll.Core.dll";

        private readonly IFolderPollLocations locations;
        private readonly IPlugInFactory plugInFactory;
        private readonly ILog log;

        private readonly Lazy<Assembly> configuratorAssembly;
        private readonly Dictionary<string, Assembly> resolvedAssemblies = new Dictionary<string, Assembly>();

        public ConfiguratorProxy(IFolderPollLocations locations, IPlugInFactory plugInFactory, ILog log) {
            this.locations = locations ?? throw new ArgumentNullException(nameof(locations));
            this.plugInFactory = plugInFactory ?? throw new ArgumentNullException(nameof(plugInFactory));
            this.log = log ?? throw new ArgumentNullException(nameof(log));

            // Clears the application name on the logger before any work in this domain; the shown
            // code does not use the logger's result.
            Log.SetApplicationName(null);

            // NOTE: .Net Standard and .Net Core dependencies are compiled in the same folder and we must
            // load all dependent assemblies manually in the this isolated app domain.
            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;

            // The configurator assembly initialization can require other dependencies.
            this.configuratorAssembly = new Lazy<Assembly>(LoadConfiguratorAssembly);
        }

        private IFolderPollLocations Locations => this.locations;
        private IPlugInFactory PlugInFactory => this.plugInFactory;
        private ILog Log => this.log;

        private string InstallationFolder => this.Locations.InstallationFolder;
        private string CommonAssemblyPath => Path.Combine(this.InstallationFolder, CommonAssemblyFileName);
        private string CoreAssemblyPath => Path.Combine(this.InstallationFolder, CoreAssemblyFileName);
        private Assembly ConfiguratorAssembly => this.configuratorAssembly.Value;

        /// <summary>
        /// Initializes the configurator assembly.
        /// </summary>
        private Assembly LoadConfiguratorAssembly() {
            // Common will get resolved automatically when required but we must assert it because it is not currently
            // required and the app domain will fail to load FolderPoll.Core otherwise.
            Assembly.LoadFrom(this.CommonAssemblyPath);

            // Any failure here surfaces on first access to the lazy value, which happens inside
            // the try in CreateFolderWatcher.
            return Assembly.LoadFrom(this.CoreAssemblyPath);
        }

        // This method is used by all possible versions of the FolderPoll
        public Response ValidatePlugIn() {
            this.Log.Debug("ConfiguratorProxy.ValidatePlugin", null);

            // In the case of the initial version we cannot validate the snippet, but we can validate that
            // the initial version of the plugin is successfully created.
            if (!string.IsNullOrEmpty(this.CreateConfigurationSnippet(FolderPollConfiguration.Empty))) {
                return Response.Valid;
            }

            return FolderPollErrorResponses.InvalidVersionResponse;
        }

        public string CreateConfigurationSnippet(FolderPollConfiguration configuration) {
            try {
                var watcher = CreateFolderWatcher();

                // A null watcher gives a null snippet, which callers treat the same as an invalid
                // configuration.
                return watcher?.CreateSnippet(configuration.Folder, configuration.Process);
            }
            catch (Exception exception) {
                Log.Error("Failed to create analysis polling snippet.", exception);
                return null;
            }
        }

        private NormeRex.PlugIns.IFolderWatcher CreateFolderWatcher() {
            // Checked first so a missing install logs a clear error before the lazy assembly load
            // would throw.
            if (!File.Exists(this.CoreAssemblyPath)) {
                Log.Error("Failed to locate folder poll.", null);

                return null;
            }

            try {
                // Alternative folder watchers do not necessarily expose an External plugin type so we must
                // be able to locate and instantiate the default one.
                return this.CreatePlugIn<IFolderWatcher>()
                    ?? FolderWatcherAdapter.Create(this.CreatePlugIn<NormeRex.PlugIns.Interfaces.Desktop.IAnalysisPollingConfigurator>());
            }
            catch (Exception exception) {
                Log.Error("Failed to initialize configurator plugin.", exception);
                return null;
            }
        }

        private TPlugIn CreatePlugIn<TPlugIn>() where TPlugIn : class {
            // We only care about this FP type and maybe its successors.
            var interfaceType = typeof(TPlugIn);
            // Takes the first type in the core assembly that implements the requested interface;
            // if several match, the order returned by GetTypes decides which one wins.
            var plugInType = this.ConfiguratorAssembly.GetTypes().FirstOrDefault(type => type.ImplementsInterface(interfaceType));

            if (plugInType != null) {
                // The plug-in is created from the assembly path and type name rather than from the
                // Type already found, so the factory does its own loading.
                return this.PlugInFactory.LoadAndCreatePlugIn<TPlugIn>(CoreAssemblyPath, plugInType.FullName);
            }

            // A null result here makes the folder watcher lookup fall back to the adapter over the
            // configurator plug-in.
            return default(TPlugIn);
        }

        private Assembly ResolveAssembly(object sender, ResolveEventArgs args) {
            var assemblyName = new AssemblyName(args.Name);
            var name = assemblyName.Name;

            Log.Debug("Manually resolving " + args.Name, null);

            // Names ending in "$" are never looked up on disk, so a request for such a name always
            // falls through to the default failure.
            if (name.EndsWith("$")) {
                return null;
            }

            // Caching by simple name means a second request for the same assembly, whatever
            // version it asks for, gets the first instance loaded.
            if (this.resolvedAssemblies.ContainsKey(name)) {
                return this.resolvedAssemblies[name];
            }

            var path = Path.Combine(this.InstallationFolder, name + ".dll");

            // Returning null lets the runtime report its usual load failure instead of this
            // handler throwing.
            if (!File.Exists(path)) {
                return null;
            }

            var assembly = Assembly.LoadFrom(path);

            this.resolvedAssemblies[name] = assembly;

            return this.resolvedAssemblies[name];
        }

        private void DetachAssemblyResolve() {
            AppDomain.CurrentDomain.AssemblyResolve -= this.ResolveAssembly;
        }

        public void Dispose() {
            // Unhooking the resolver stops this instance from serving later resolve requests in
            // the domain after disposal.
            this.DetachAssemblyResolve();

            GC.SuppressFinalize(this);
        }

        ~ConfiguratorProxy() {
            // Runs only when Dispose was skipped, since Dispose suppresses finalization.
            this.DetachAssemblyResolve();
        }
    }
}
