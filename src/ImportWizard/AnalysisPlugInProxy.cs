namespace ImportWizard
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using NormeRex;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Interfaces;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.Saam;
    using IAnalysisPlugIn = NormeRex.PlugIns.Interfaces.IAnalysisPlugIn;
    using IAnalysisAdvice = NormeRex.PlugIns.Interfaces.IAnalysisAdvice;
    using PluginSaamMessageInfo = NormeRex.PlugIns.Saam.PluginSaamMessageInfo;
    using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;
    using StringConcatenator = global::BuildInfo.StringConcatenator;
    using NormeRex.Common;

    /// <summary>
    /// Deriving from MarshalByRefObject means callers in another AppDomain reach this object
    /// through a proxy instead of getting a serialized copy.
    /// </summary>
    internal sealed class AnalysisPlugInProxy : MarshalByRefObject
    {
        #region Resources

        private const string ErrorPluginUsageNotFound =
            "Current configuration does not contain a definition for a plugIn usage. Result could not be calculated.";

        private const string LogLoadingPlugin =
            "Loading plugin \"{0}\".";

        private const string LogPluginLoaded =
            "Plugin was loaded successfully.";

        private const string ErrorLoadingPlugin =
            "The required plugin could not be loaded. Please install the {0} plugin and try again.";

        private const string ErrorPluginNotInitialized =
            "Plugin instance is not yet initialized.";

        private const string NotificationCalculationErrorsOccurred =
            "Internal analysis plugin error occurred during calculation: {0}";

        #endregion

        private readonly IDependencyContainer _container;
        private readonly INormeRexDesktopLocations _locations;
        private readonly IPlugInFactory _plugInFactory;
        private readonly ILog _log;
        private readonly IAnalysisSaamService _analysisSaamService;

        private NormeRex.PlugIns.Interfaces.IAnalysisPlugIn _analysisPlugIn;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalysisPlugInProxy"/> class.
        /// </summary>
        /// <param name="container">The dependency container.</param>
        /// <exception cref="System.ArgumentNullException">container</exception>
        public AnalysisPlugInProxy(IDependencyContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            _container = container;
            _locations = container.Resolve<INormeRexDesktopLocations>();
            _plugInFactory = container.Resolve<IPlugInFactory>();
            _log = container.Resolve<ILog>();
            _analysisSaamService = container.Resolve<IAnalysisSaamService>();
        }

        /// <summary>
        /// Gets the dependency container.
        /// </summary>
        private IDependencyContainer Container
        {
            get { return _container; }
        }

        /// <summary>
        /// Gets the locations.
        /// </summary>
        private INormeRexDesktopLocations Locations
        {
            get { return _locations; }
        }

        /// <summary>
        /// Gets the plug in factory.
        /// </summary>
        private IPlugInFactory PlugInFactory
        {
            get { return _plugInFactory; }
        }

        /// <summary>
        /// Gets the log.
        /// </summary>
        private ILog Log
        {
            get { return _log; }
        }

        /// <summary>
        /// Gets the analysis saam service.
        /// </summary>
        private IAnalysisSaamService AnalysisSaamService
        {
            get { return _analysisSaamService; }
        }

        /// <summary>
        /// Loads the plugin.
        /// </summary>
        /// <param name="plugInId">The plug in id.</param>
        /// <param name="plugInFileName">Name of the plug in file.</param>
        public void InitializePlugIn(string plugInId, string plugInFileName)
        {
            // A blank id or file name, or a load failure, leaves the field null rather than
            // throwing. ConfigureAssay and BuildReport then throw InvalidOperationException, and
            // LogAdvice returns silently.
            _analysisPlugIn = CreateAndInitializePlugInInstance(plugInId, plugInFileName);
        }

        /// <summary>
        /// Runs the plugin.
        /// </summary>
        /// <param name="assayXml">The assay XML.</param>
        /// <param name="runDetailsXml">The run details XML.</param>
        /// <param name="extensions">The extensions.</param>
        public void ConfigureAssay(string assayXml, string runDetailsXml, Dictionary<string, string> extensions)
        {
            // The assay is stored before run details and extensions are applied, so the plug-in
            // always has the assay by the time those arrive.
            CheckPluginInstance();

            _analysisPlugIn.StoreAssayXml(assayXml);

            // Run details are optional, so a null or empty string skips LoadRunDetails instead of
            // passing blank XML to the plug-in.
            if (!String.IsNullOrEmpty(runDetailsXml))
            {
                _analysisPlugIn.LoadRunDetails(runDetailsXml);
            }

            // Extensions reach only plug-ins that implement IAnalysisExtensions; for any other
            // plug-in they are dropped without notice.
            var analysisExtensions = _analysisPlugIn as IAnalysisExtensions;
            if (analysisExtensions != null)
            {
                analysisExtensions.Extensions.AddRange(extensions);
            }
        }

        /// <summary>
        /// Buildups the XML report.
        /// </summary>
        /// <param name="reportPath">The report path.</param>
        /// <returns>The result returned by the plugin's report build.</returns>
        public bool BuildReport(string reportPath)
        {
            CheckPluginInstance();

            try
            {
                // Every BuildReport call gives a container-aware plug-in a new child container, so
                // registrations do not carry over between reports.
                var requiresContainer = _analysisPlugIn as IRequiresContainer;
                if (requiresContainer != null)
                {
                    requiresContainer.InitializeContainer(Container.CreateChildContainer());
                }

                return _analysisPlugIn.BuildXmlReport(reportPath);
            }
            catch (Exception ex)
            {
                // Container-aware plug-ins get the exception rethrown with no notification. Only
                // other plug-ins get a calculation-error notice first.
                var requiresContainer = _analysisPlugIn as IRequiresContainer;
                if (requiresContainer != null)
                {
                    throw;
                }

                AnalysisSaamService?.ShowSaam(new PluginSaamMessageInfo(MtaKnownNotifications.CalculationErrorsOccurred,
                    String.Format(NotificationCalculationErrorsOccurred, ex.Message), SaamMessageType.Error));
                // A bare throw keeps the original stack trace, so callers see the plug-in's
                // failure point.
                throw;
            }
        }

        /// <summary>
        /// Gets the advice from plugin and write it to the log.
        /// </summary>
        public void LogAdvice()
        {
            // There is no CheckPluginInstance here, so a missing plug-in casts to null and the
            // method returns without logging.
            var analysisAdvice = _analysisPlugIn as IAnalysisAdvice;
            if (analysisAdvice == null)
            {
                return;
            }

            // Every advice entry is written at Error level whatever its Type, so that type appears
            // only in the message text.
            analysisAdvice.Advice.ForEach(x =>
                Log.Error(String.Format("Plugin Advice Tip ({0}): {1}", x.Type, x.Message)));
        }

        /// <summary>
        /// Whether InitializePlugIn loaded a plug-in.
        /// </summary>
        public bool IsLoaded()
        {
            return _analysisPlugIn != null;
        }

        /// <summary>
        /// Whether the plug-in keeps calculation logs (on the log service the logs panel follows).
        /// </summary>
        public bool VerifyIfLogIsSupported()
        {
            return _analysisPlugIn is IHasCalculationLogs;
        }

        /// <summary>
        /// Checks the plugin instance.
        /// If not loaded it throws an exception.
        /// </summary>
        private void CheckPluginInstance()
        {
            if (_analysisPlugIn == null)
            {
                throw new InvalidOperationException(ErrorPluginNotInitialized);
            }
        }

        /// <summary>
        /// Creates and initializes the plug in instance.
        /// </summary>
        /// <param name="plugInId">The plug in id.</param>
        /// <param name="plugInFileName">Name of the plug in file.</param>
        /// <returns>Created instance of IAnalysisPlugIn.</returns>
        private NormeRex.PlugIns.Interfaces.IAnalysisPlugIn CreateAndInitializePlugInInstance(string plugInId, string plugInFileName)
        {
            // The loading message is written before the arguments are checked, so it also appears
            // for a blank id.
            Log.Debug(string.Format(LogLoadingPlugin, plugInId));

            // A blank id or file name counts as a missing usage definition and is logged rather
            // than thrown.
            if (String.IsNullOrEmpty(plugInId) || String.IsNullOrEmpty(plugInFileName))
            {
                Log.Error(ErrorPluginUsageNotFound);
                return null;
            }

            try
            {
                var plugin = PlugInFactory.LoadAndCreatePlugIn<NormeRex.PlugIns.Interfaces.IAnalysisPlugIn>(
                    FullyQualifyPlugInFilename(plugInId), plugInFileName);
                Log.Debug(LogPluginLoaded);
                return plugin;
            }
            catch (Exception ex)
            {
                Log.Error(String.Format(ErrorLoadingPlugin, plugInFileName), ex);
                return null;
            }
        }

        /// <summary>
        /// Fully qualifies the name of the plug in with the plugin path
        /// if the name of the pass plugin as relative.
        /// </summary>
        /// <param name="plugInFilename">Name of the plug in file.</param>
        /// <returns>string.</returns>
        private string FullyQualifyPlugInFilename(string plugInFilename)
        {
            // A rooted path is used exactly as given, with no ".dll" appended and no existence
            // check.
            if (!Path.IsPathRooted(plugInFilename))
            {
                return FullyQualifyRelativePlugInFilename(plugInFilename);
            }

            return plugInFilename;
        }

        /// <summary>
        /// Fully qualifies the name of the plug in with the plugin path.
        /// </summary>
        /// <param name="plugInFilename">Name of the plug in file.</param>
        /// <returns>string.</returns>
        private string FullyQualifyRelativePlugInFilename(string plugInFilename)
        {
            // For "Foo", this first tries PluginsFolder\Foo.dll, then PluginsFolder\Foo\Foo.dll. Where
            // neither stands, the plug-in is one of those shipped with the program ("AssayPlugIns",
            // "MatrixTransform"), which are compiled into this library.
            var pluginFileName = StringConcatenator.Concatenate(plugInFilename, ".dll");
            var dllPath = System.IO.Path.Combine(Locations.PluginsFolder, pluginFileName);

            if (!File.Exists(dllPath))
            {
                dllPath = System.IO.Path.Combine(Locations.PluginsFolder, plugInFilename, pluginFileName);
                return File.Exists(dllPath) ? dllPath : typeof(AnalysisPlugInProxy).Assembly.Location;
            }

            return dllPath;
        }
    }
}
