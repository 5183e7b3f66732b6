/*
 * Produces IAssayDataProvider instances, either the one registered in the dependency container or
 * a plugin named by assembly file and class in a NormeRexConfiguration. The constructor resolves
 * the locations, log, plugin factory and loader once, so the container must already hold those
 * registrations when the factory is built. For the plugin route, a relative assembly file is first
 * anchored to the installation folder. Any failure while loading is logged and rethrown as a
 * user-facing message exception.
 */
using System;
using System.IO;
using Infrastructure;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.Configuration
{
    public class AssayDataProviderFactory
    {
        private readonly IDependencyContainer container;
        private readonly INormeRexDesktopLocations locations;
        private readonly IPlugInFactory plugInFactory;
        private readonly ILog log;
        private readonly ConfigurationLoader loader;


        public AssayDataProviderFactory(IDependencyContainer container)
        {
            // The null check comes before any Resolve call, so a missing container fails with
            // ArgumentNullException rather than a null dereference.
            this.container = container ?? throw new ArgumentNullException(nameof(container));
            this.locations = container.Resolve<INormeRexDesktopLocations>();
            this.log = container.Resolve<ILog>();
            this.plugInFactory = container.Resolve<IPlugInFactory>();
            this.loader = container.Resolve<ConfigurationLoader>();
        }


        private IDependencyContainer Container { get { return container; } }
        private INormeRexDesktopLocations Locations { get { return locations; } }
        private IPlugInFactory PlugInFactory { get { return plugInFactory; } }
        private ILog Log { get { return log; } }
        private ConfigurationLoader Loader { get { return loader; } }


        /// <summary>Returns default assay data provider. This is just a shortcut for factory usage.</summary>
        public IAssayDataProvider Create()
        {
            // Ignores configuration entirely and hands back whatever the container builds for the
            // concrete AssayDataProvider type.
            return Container.Resolve<AssayDataProvider>();
        }

        /// <summary>Loads and creates the admin data provider plugin named in the given configuration.</summary>
        public IAssayDataProvider Create(NormeRexConfiguration configuration)
        {
            var assemblyFile = configuration.AdminDataProviderAssembly;
            var typeName = configuration.AdminDataProviderClass;

            // Both path building and plugin loading sit inside the try, so every failure from
            // either step reaches the log and the wrapping exception below.
            try
            {
                var assemblyPath = GetAssemblyPath(assemblyFile);
                return PlugInFactory.LoadAndCreatePlugIn<IAssayDataProvider>(assemblyPath, typeName, Container);
            }
            catch (Exception ex)
            {
                Log.Error("AdminDataProvider plugin (assembly path: " + assemblyFile + ", class: " + typeName + ") was not created.", ex);
                // The inner exception is kept so callers can still reach the original load error
                // behind the user message.
                throw new NormeRex.ApplicationUserMessageException("Admin data provider "+assemblyFile+"."+typeName + " was not created.", ex);
            }
        }

        private string GetAssemblyPath(string configuredAssemblyFile)
        {
            var assemblyFile = configuredAssemblyFile;
            // A full path is used unchanged; a relative one such as "Admin.dll" becomes the
            // installation folder combined with "Admin.dll".
            if (!Paths.IsFull(assemblyFile))
                assemblyFile = Path.Combine(Locations.InstallationFolder, assemblyFile);

            return assemblyFile;
        }

    }
}
