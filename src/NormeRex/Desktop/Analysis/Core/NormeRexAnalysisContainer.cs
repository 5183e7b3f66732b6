/*
 * Builds the dependency container for the analysis desktop application, after the base container's
 * constructor has run. It registers the application configuration instance and then binds the
 * services, view models, import and export parts and helpers the application resolves. Most
 * bindings are singletons mapped from an interface to its implementation.
 */
using ImportWizard;
using NormeRex.Desktop.Shared;
using NormeRex.Desktop.QualityControl.Wizard;
using NormeRex.Macro.Desktop;
using NormeRex.PlugIns;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Interfaces.Analysis;
using NormeRex.PlugIns.Interfaces.Desktop;
using NormeRex.Desktop.Performance;
using NormeRex.Desktop.DataImport;
using NormeRex.PlugIns.Security;
using NormeRex.PlugIns.AnalysisControl;
using NormeRex.PlugIns.PropertyGrid;
using NormeRex.Desktop.IO;
using NormeRex.PlugIns.IO;

namespace NormeRex.Desktop.Analysis.Core
{
    public class NormeRexAnalysisContainer : NormeRexDesktopContainer
    {
        public NormeRexAnalysisContainer()
        {
            // The application name and flag passed here are available to any service that resolves
            // ApplicationConfiguration from this container.
            RegisterInstance(new ApplicationConfiguration("NormeRex Desktop Analysis", true));

            RegisterSingleton<QualityControlWizard>();
            RegisterSingleton<QualityControlWizardContextFactory>();

            // PropertyEditorExternalContext is registered under its own type and under four
            // interfaces, so each of those contexts is served by that implementation.
            RegisterSingleton<PropertyEditorExternalContext>();
            RegisterSingleton<NormeRex.PlugIns.PropertyGrid.IExternalContext, PropertyEditorExternalContext>();
            RegisterSingleton<ILayoutContext, PropertyEditorExternalContext>();
            RegisterSingleton<IUserSettingsContext, PropertyEditorExternalContext>();
            RegisterSingleton<IProtocolContext, PropertyEditorExternalContext>();

            RegisterSingleton<AnalysisViewModel>();
            RegisterSingleton<AnalysisRoutineWrapper>();
            RegisterSingleton<NormeRex.Desktop.Analysis.Core.Reporting>();
            RegisterSingleton<WindowsSpaceAndPlaceSyncHelper>();
            RegisterSingleton<AssayConfigLoader>();
            RegisterSingleton<IAssayConfiguration, AssayConfigurationAdapter>();
            RegisterSingleton<ReportDataResolver>();
            RegisterSingleton<QualityControlReporter>();
            RegisterSingleton<SectionViewModelFactory>();
            RegisterSingleton<NormeRex.Desktop.Analysis.ViewModels.IPreviewer, NormeRex.Desktop.Analysis.ViewModels.AggregatePlatePreviewer>();
            RegisterSingleton<IPerformanceMetricCollector, NullPerformanceMetricCollector>();
            RegisterSingleton<PerformanceReporter>();
            RegisterSingleton<CrashReporter>();
            // The import path is wired here: import configuration, result storage, the
            // automatic-import handler, the setout, signature and standard runners, and
            // ImporterSelector as the importer provider.
            RegisterSingleton<IImportConfigProvider, ImportConfigProvider2>();
            RegisterSingleton<IImportResultStorageFactory, CachingImportResultStorageFactory>();
            RegisterSingleton<IAutomaticImportHandler, ImportIntegrityHandler>();
            RegisterSingleton<SetoutsImportTask>();
            RegisterSingleton<SetoutImporter>();
            RegisterSingleton<SignatureImportRunner>();
            RegisterSingleton<StandardImportRunner>();
            RegisterSingleton<IImporterProvider, ImporterSelector>();
            // The three export strategies are registered as concrete types, and
            // ExportStrategySelector is registered as the IResolver.
            RegisterSingleton<XsltExportStrategy>();
            RegisterSingleton<NamespaceExportStrategy>();
            RegisterSingleton<PluginExportStrategy>();
            RegisterSingleton<XmlReportConverter>();
            RegisterSingleton<IResolver, ExportStrategySelector>();
            RegisterSingleton<ImportTargetsTask>();
            RegisterSingleton<ImportTargetPlanner>();
            RegisterSingleton<CommandLineImporter>();
            RegisterSingleton<FilePathResolver>();
            RegisterSingleton<ImportSummaryNotifier>();
            RegisterSingleton<ImportResultSaver>();
            RegisterSingleton<UnsavedChangesPrompt>();
            RegisterSingleton<IMetadataProvider, AssayProtocolMetadataProvider>();
            RegisterSingleton<IAssayPackageExports, AssayPackageExports>();
            RegisterSingleton<IMacroReplacement, MacroReplacement>();
            // The IRootMacroSource bound here is the one ReportHeaderFooterCustomizer draws its
            // report-extras macros from when this container builds it.
            RegisterSingleton<IRootMacroSource, AnalysisMacroSource>();
            RegisterSingleton<IProtocolOperationsPermissions, ProtocolOperationsPermissions>();
            // ConfigurationAuditor keeps its baseline snapshot in an instance field, so
            // TakeSnapshot and CompareAndAudit need to reach one shared instance for the
            // comparison to work. Its constructor resolves the security client, the package
            // content and the log from the container it is given.
            RegisterSingleton<ConfigurationAuditor>();
            RegisterSingleton<PopupNotificationState>();
            RegisterSingleton<ISeriesFlagging, SeriesFlagger>();
            RegisterSingleton<ITransformScaleOperations, TransformScaleAdapter>();
            // The read-only gateway is the read-write one, so its listeners hear every change made.
            RegisterSingleton<NormeRex.PlugIns.IQCGateway, QualityControlGateway>();
            // This is a factory rather than a type mapping: resolving the read-only gateway
            // returns whatever the IQCGateway registration yields.
            RegisterFactory<NormeRex.PlugIns.IReadOnlyQCGateway>(c => c.Resolve<NormeRex.PlugIns.IQCGateway>());
            RegisterSingleton<IContentSaver, FileContentSaver>();
            RegisterSingleton<SignatureLockCoordinator>();
            RegisterSingleton<ProtocolTweaksService>();
            RegisterSingleton<IScriptImportSettingsProvider, PackageScriptImportSettingsProvider>();
        }
    }
}
