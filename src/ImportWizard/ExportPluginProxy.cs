/*
 * Loads export plug-ins from assembly files and runs them, preferring a type that implements
 * ICustomExportReportMTA and falling back to IExportReportPlugin. Every public call loads the
 * assembly again and creates a new plug-in instance through the factory, so no plug-in is kept
 * between calls. Deriving from MarshalByRefObject lets callers in another application domain use
 * an instance through a proxy.
 */
namespace ImportWizard
{
    using System;
    using System.Linq;
    using System.Reflection;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Interfaces.Desktop;
    using NormeRex.PlugIns.Logging;

    internal class ExportPluginProxy : MarshalByRefObject
    {
        private const string NonMtaNotSupportedMessage = "Selected export plug-in is not supported for non-MTA results";
        private readonly IPlugInFactory plugInFactory;
        private readonly ILog log;

        public ExportPluginProxy(IPlugInFactory plugInFactory, ILog log)
        {
            this.plugInFactory = plugInFactory
                                 ?? throw new ArgumentNullException(nameof(plugInFactory));
            this.log = log;
            log.SetApplicationName("ExportPluginProxy");
        }

        private IPlugInFactory PlugInFactory => plugInFactory;
        private ILog Log => log;

        public byte[] GetAssemblyPublicKeyToken(string assemblyPath)
        {
            return Assembly.LoadFrom(assemblyPath).GetName().GetPublicKeyToken();
        }

        public string GetExportPluginTypeName(string assemblyPath)
        {
            // Returns null when the assembly has neither kind of plug-in type.
            var plugIn = this.LoadPlugIn<ICustomExportReportMTA>(assemblyPath) as object ??
                         this.LoadPlugIn<IExportReportPlugin>(assemblyPath);
            return plugIn?.GetType().Name;
        }

        public ExportReportResults ExportReport(string assemblyPath, IExportReportData data, bool isMtaResult, string settings)
        {
            // An MTA plug-in takes precedence even when the assembly also has an
            // IExportReportPlugin type.
            var mtaPlugIn = this.LoadPlugIn<ICustomExportReportMTA>(assemblyPath);
            if (mtaPlugIn != null)
            {
                // MTA plug-ins are refused for non-MTA results, returning only the error message
                // instead of exporting.
                if (!isMtaResult)
                {
                    return new ExportReportResults { ErrorMessage = NonMtaNotSupportedMessage };
                }

                // Saved settings are applied before exporting, but only when the caster finds
                // settings support on the plug-in.
                ExportReportSettingsCaster.AsExportReportSettings(mtaPlugIn)?.ApplySettings(settings);
                return mtaPlugIn.Export(data);
            }

            var plugIn = this.LoadPlugIn<IExportReportPlugin>(assemblyPath);
            // Null when the assembly holds no plug-in of either kind.
            return plugIn?.Export(data);
        }

        private TPlugIn LoadPlugIn<TPlugIn>(string assemblyPath)
            where TPlugIn : class
        {
            var interfaceType = typeof(TPlugIn);
            var assembly = Assembly.LoadFrom(assemblyPath);
            // Takes the first type, in the order GetTypes lists them, that ImplementsInterface
            // accepts; further matches are ignored.
            var plugInType = assembly.GetTypes().FirstOrDefault(type => type.ImplementsInterface(interfaceType));
            return plugInType == null
                       ? null
                       : this.InstantiatePlugIn<TPlugIn>(assembly, plugInType);
        }

        private TPlugIn InstantiatePlugIn<TPlugIn>(Assembly assembly, Type plugInType)
            where TPlugIn : class
        {
            var constructors = plugInType.GetConstructors();
            // If any public constructor takes parameters, the log is passed to the factory as
            // well; otherwise the factory gets no log.
            return constructors.Any(constructor => constructor.GetParameters().Any())
                       ? PlugInFactory.CreatePlugIn<TPlugIn>(assembly, plugInType.FullName, Log)
                       : PlugInFactory.CreatePlugIn<TPlugIn>(assembly, plugInType.FullName);
        }

        /// <summary>
        /// The settings and binding documents of a plug-in that has settings, for the protocol to keep; an MTA
        /// plug-in asked for non-MTA results gives the error message instead.
        /// </summary>
        public NormeRex.Desktop.Analysis.Helpers.ExportPluginManager.ExportPluginSettings PrepareSettingsToSave(string assemblyPath, bool isMtaResult)
        {
            var mtaPlugIn = this.LoadPlugIn<ICustomExportReportMTA>(assemblyPath);
            if (mtaPlugIn != null && !isMtaResult)
            {
                return new NormeRex.Desktop.Analysis.Helpers.ExportPluginManager.ExportPluginSettings { ErrorMessage = NonMtaNotSupportedMessage };
            }

            // With no MTA plug-in this falls back to IExportReportPlugin; when neither yields
            // settings, both XML fields stay null.
            var settings = ExportReportSettingsCaster.AsExportReportSettings(mtaPlugIn as object ?? this.LoadPlugIn<IExportReportPlugin>(assemblyPath));
            return new NormeRex.Desktop.Analysis.Helpers.ExportPluginManager.ExportPluginSettings
            {
                SettingsXml = settings?.SettingsXml,
                BindingXml = settings?.BindingXml
            };
        }
    }
}
