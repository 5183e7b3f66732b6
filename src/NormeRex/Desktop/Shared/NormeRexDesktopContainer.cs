/*
 * Sets up the desktop dependency container, plus the settings type that reports whether imported
 * measurements must be certified on this PC. The constructor only records registrations, in
 * groups: singletons, RegisterType entries (some with TypeLifetimes.Hierarchy), one ready-made
 * instance, and factory delegates for the certificate validator, the assay data provider and the
 * sandbox. Those factories defer the choice of object to resolution. The factories read other
 * registrations; for example, DataCertificationFactory depends on the security manager and licence
 * features being resolvable from this container. Dispose runs once and releases the security
 * manager client before the base container is disposed.
 */
using System;
using App;
using NormeRex.Analysis;
using NormeRex.Analysis.Context;
using NormeRex.Analysis.Reports;
using NormeRex.AnalysisPlugins.MatrixTransform;
using NormeRex.Common.Desktop;
using NormeRex.Common.Desktop.ApplicationHelpers;
using NormeRex.CommandLine.Desktop;
using NormeRex.Data;
using NormeRex.Data.Cells;
using NormeRex.DataCertification;
using NormeRex.Desktop.CalculationLogging;
using NormeRex.Desktop.Configuration;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.FolderPoll;
using NormeRex.Desktop.IO;
using NormeRex.Desktop.Impersonation;
using NormeRex.Desktop.Launcher;
using NormeRex.Desktop.Licensing;
using NormeRex.Macro.Desktop;
using NormeRex.Desktop.DataCertification;
using NormeRex.Desktop.DataImport;
using NormeRex.Desktop.MessageBox;
using NormeRex.Desktop.ProtocolWizard;
using NormeRex.Desktop.Saam;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Shared.DataCertification;
using NormeRex.Desktop.Signatures;
using NormeRex.Factory;
using NormeRex.LayoutRendering;
using NormeRex.Macro;
using NormeRex.Impersonation;
using NormeRex.Packages;
using NormeRex.PlugIns;
using NormeRex.PlugIns.AnalysisControl;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.External;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Launcher;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.LayoutRendering;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.ProtocolWizard;
using NormeRex.PlugIns.Saam;
using NormeRex.PlugIns.Security;
using NormeRex.PlugIns.Signatures;
using NormeRex.ReportXmlConversion;
using NormeRex.Security.Files;
using NormeRex.Security.Data;
using NormeRex.XmlTweaks;
using NormeRex.QualityControl;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.Desktop.DataCertification;
using NormeRex.Desktop.Impersonation;
using NormeRex.Desktop.Configuration;
using NormeRex.Desktop.Launcher;
using NormeRex.Desktop.Licensing;
using NormeRex.Desktop.Notifications;
using NormeRex.Desktop.QualityControl;
using IProtectedFileOperations = NormeRex.PlugIns.IO.IProtectedFileOperations;
using ILocalSettingsProvider = NormeRex.PlugIns.Configuration.ILocalSettingsProvider;
using IMessageBoxManager = NormeRex.PlugIns.Desktop.IMessageBoxManager;
using IProgressNotification = NormeRex.Common.Desktop.IProgressNotification;
using PlugInFactory = NormeRex.Factory.PlugInFactory;

namespace NormeRex.Desktop.Shared
{
  /// <summary>
  /// Every registration happens in the constructor, so the container is ready to resolve once
  /// constructed; Dispose adds conditional cleanup of the security client.
  /// </summary>
  public class NormeRexDesktopContainer: DependencyContainer
  {

    /// <summary>
    /// Set by the first Dispose call, so later calls return at once.
    /// </summary>
    bool disposed;

    public NormeRexDesktopContainer()
    {

      // The DesktopServiceRegistration helpers are called at the start, in the middle and at the
      // end, and each is given this container.
      DesktopServiceRegistration.RegisterLogging(this);

      RegisterSingleton<INotificationService, PopupNotification>();
      RegisterSingleton<IPopupControllerFactory, PopupControllerFactory>();
      RegisterSingleton<INotificationScreenFactory, NotificationScreenFactory>();
      RegisterSingleton<IPackageEditors, PackageEditors>();
      RegisterSingleton<ISaamProvider, SaamProvider>();
      RegisterSingleton<IRecentItems, RecentFiles>();
      RegisterSingleton<ILocalSettingsProvider, LocalSettingsProvider>();
      RegisterSingleton<IExplorerSettings, ExplorerSettings>();
      RegisterSingleton<IReadOnlySettings, ReadOnlySettings>();
      RegisterSingleton<IEnvironment, DesktopEnvironment>();
      RegisterSingleton<IProxyFactory, ProxyFactory>();
      RegisterSingleton<IPlugInFactory, PlugInFactory>();
      RegisterSingleton<IXmlReportConverter, XmlConverter>();
      RegisterSingleton<AnalysisArgumentsOperations>();
      RegisterSingleton<IClientLicensingConfiguration, MADLicensingDefaultConfiguration>();
      RegisterSingleton<IClientLicensingManagement, ClientLicensingManagement>();
      RegisterSingleton<FeatureCollection>();
      // The licence operator is registered as its own type and, in separate calls, under
      // ILicenseFeatures, ILicenseValidator and ILicenseOperator. Whether these four keys share
      // one object depends on how DependencyContainer keys singletons. Do not assume that state
      // set through one interface is visible through another.
      RegisterSingleton<NormeRexDesktopLicenseOperator>();
      // DataCertificationFactory asks this service for the ComplianceWithSILIA feature when it
      // chooses a validator.
      RegisterSingleton<ILicenseFeatures, NormeRexDesktopLicenseOperator>();
      RegisterSingleton<ILicenseValidator, NormeRexDesktopLicenseOperator>();
      RegisterSingleton<ILicenseOperator, NormeRexDesktopLicenseOperator>();
      RegisterSingleton<ILicensePermissions, LicensePermissions>();
      // The NormeRex.Desktop.Controls view model, made from the licence operator, permissions and features registered
      // above (the older one of this namespace is made once, over MADLicense, as its static Instance)
      RegisterSingleton<NormeRex.Desktop.Controls.LicenseManagementViewModel>();

      #region Data Import Support
      RegisterSingleton<IImportValidationSettings, ImportValidationSettings>();
      RegisterSingleton<IImportValidation, ImportValidation>();
      RegisterSingleton<IImportMethodProvider, ImportMethodProvider>();
      RegisterSingleton<IImportMethodExecutor, ImportMethodExecutor>();
      RegisterType<IImportContextFactory, ImportContextFactory>();
      RegisterType<IImportScenarioEnumeratorFactory, ImportScenarioEnumeratorFactory>();
      // The importers use TypeLifetimes.Hierarchy, while the context and enumerator factories
      // above use RegisterType's default lifetime.
      RegisterType<IImportManager, ImportManager>(TypeLifetimes.Hierarchy);
      RegisterType<ISignatureImporter, SignatureImporter>(TypeLifetimes.Hierarchy);
      #endregion Data Import Support

      // Registered as a built object rather than a type, so the container does not construct it;
      // resolvers receive exactly this name and flag.
      this.RegisterInstance<ApplicationConfiguration>(
        new ApplicationConfiguration(
          "Unknown NormeRex Application",
          false));
      RegisterSingleton<IElectronicSignatures, ElectronicSignaturesOperator>();

      #region Desktop Security Support

      RegisterSingleton<ISecurityConfigurator, SecurityConfigurator>();
      RegisterSingleton<ISecurityLicenseValidation, SecurityLicenseValidation>();
      RegisterSingleton<CommonResourceReferencesOperations>();
      RegisterSingleton<IFileDialog, SecuredFileDialog>();
      RegisterSingleton<ISystemFileDialog, SystemFileDialog>();
      RegisterSingleton<ICommonSettings, CommonSettings>();
      RegisterSingleton<IExportWizardSettings, FileExportWizardSettings>();
      RegisterSingleton<IImpersonation, NativeImpersonation>();
      RegisterSingleton<IProtectedFileOperations, ImpersonatedFileOperations>();
      RegisterSingleton<INormeRexDesktopLocations, MADLocations>();
      RegisterSingleton<IFolderPollLocations, FPLocations>();
      RegisterSingleton<IWorkoutLocations, WorkoutLocations>();
      RegisterSingleton<TargetPathManager>();
      #endregion Desktop Security Support

      RegisterType<IResultsNamingProvider, ResultsNamingProvider>(TypeLifetimes.Hierarchy);
      RegisterType<IMacroEditor, MacroEditor>(TypeLifetimes.Hierarchy);

      RegisterSingleton<IProtocolWizardDialog, ProtocolWizardDialog>();
      RegisterSingleton<IMainWindow, NullMainWindow>();
      RegisterSingleton<IHostState, AlwaysOpenHostState>();
      RegisterSingleton<IConfigurableProcess, FolderPollProcess>();
      RegisterSingleton<ParseCellsConverter>();
      RegisterSingleton<IAnalysisSaamService, AnalysisSaamService>();

      // DataCertificationFactory resolves NormeRexCertificateValidator, NivoCertificateValidator,
      // SHA256HashCertificateValidator and NullCertificateValidator by class, so those types must
      // be resolvable here before any ICertificateValidator is requested.
      this.RegisterCertificationTypes();
      // These settings read their permission once in the constructor; as a singleton, they keep
      // that answer for the container's lifetime.
      RegisterSingleton<ICertificateValidationSettings, CertificateValidationSettings>();
      RegisterSingleton<ICertificateGenerator,NormeRexCertificateGenerator>();
      RegisterSingleton<DataCertificationFactory>();
      // Requests for ICertificateValidator go to DataCertificationFactory.Create. It resolves the
      // singleton factory and picks a validator from the security manager state and licence
      // features at that moment.
      RegisterFactory<ICertificateValidator>(
        DataCertificationFactory.Create);

      RegisterSingleton<IAssayDataConfigurator, AssayDataConfigurator>();
      RegisterSingleton<AssayDataProviderFactory>();
      // IAssayDataProvider comes from AssayDataProviderFactory.Create rather than from a fixed
      // mapping, in the same way as the certificate validator.
      RegisterFactory<IAssayDataProvider>(
        container => container.Resolve<AssayDataProviderFactory>().Create());
      RegisterSingleton<IAssayData, AssayData>();

      DesktopServiceRegistration.RegisterDesktopServices(this);

      #region Dispatcher

      RegisterSingleton<IDispatcher, Threading.Dispatcher>();

      #endregion Dispatcher

      #region Message Box Support

      RegisterType<IMessageBoxManager, MessageBoxManager>(TypeLifetimes.Hierarchy);

      #endregion Message Box Support

      #region Assay Package Support

      RegisterSingleton<IAssayPackageManager, NormeRex.Packages.AssayPackageManager>();
      // TemporaryDisposablePackageFactory is registered both under ISandboxPackageFactory and as
      // its own type, so it can be resolved either way.
      RegisterSingleton<ISandboxPackageFactory, TemporaryDisposablePackageFactory>();
      RegisterSingleton<TemporaryDisposablePackageFactory>();

      #endregion Assay Package Support

      RegisterSingleton<IProgressNotification, NullProgressNotification>();

      #region QC

      RegisterSingleton<ISeriesFlagging, PreviewSeriesFlagging>();

      RegisterSingleton<ILayoutEditorDialog, Desktop.LayoutDialog.LayoutEditorDialog>();

      #endregion
      #region LayoutRendering Support
      RegisterSingleton<ILayoutRenderer, RenderFacade>();
      #endregion LayoutRendering Support

      #region Dialogs

      RegisterType<IWizardStepFactory, WizardStepFactory>(TypeLifetimes.Hierarchy);
      // The wizard step view models use RegisterType's default lifetime, while their factory uses
      // TypeLifetimes.Hierarchy.
      RegisterType<IProgressStep, ProgressStepViewModel>();
      RegisterType<IFailureStep, FailureStepViewModel>();
      RegisterType<IWarningStep, WarningStepViewModel>();

      #endregion

      #region Calculation Logs support
      RegisterSingleton<IntegrityValidationErrorMessages>();
      RegisterSingleton<ICalculationLogService, CalculationLogService>();
      RegisterSingleton<ICalculationLogsFilter, CalculationLogsFilter>();
      RegisterSingleton<ICalculationLogsFormatter, CalculationLogsFormatter>();
      #endregion

      RegisterSingleton<ICurveLibrary, DiskCurveLibrary>();
      RegisterSingleton<IProcessorDataFactory, ProcessorDataFactory>();
      RegisterSingleton<IAnalysisContextFactory, AnalysisContextFactory>();
      RegisterSingleton<IFontSource, SystemFontSource>();
      RegisterSingleton<IReportConverter, ReportConverter>();

      #region XmlTweaks
      RegisterSingleton<ITweaksApplier, TweaksApplier>();
      #endregion
      RegisterSingleton<AssayXmlValidator>();

      #region Desktop IO

      // Qualified names bind these registrations to the NormeRex.PlugIns.IO interfaces and to the
      // Configuration and IO types under the enclosing namespaces, whatever the using directives
      // above bring in.
      this.RegisterSingleton<IPrimitiveStorage, Configuration.RegistryStorage>();
      this.RegisterSingleton<NormeRex.PlugIns.IO.IFileStorage, IO.FileStorage>();
      this.RegisterSingleton<NormeRex.PlugIns.IO.IFileSystem, IO.DiskFileSystem>();
      this.RegisterSingleton<NormeRex.PlugIns.IO.IFileCompression, IO.FileCompression>();

      this.RegisterSingleton<NormeRex.PlugIns.IO.ISandboxBuilder, IO.SandboxBuilder>();
      // Each ISandbox is built by the ISandboxBuilder singleton from
      // Resources.SandboxRootDescription, so the builder must stay registered for this factory to
      // work.
      this.RegisterFactory<NormeRex.PlugIns.IO.ISandbox>(
        container => container.Resolve<NormeRex.PlugIns.IO.ISandboxBuilder>().Build(
          Resources.SandboxRootDescription));

      #endregion Desktop IO

      #region QualityControl
      RegisterSingleton<ResultsFileReader>();
      RegisterSingleton<ResultsFilesProvider>();
      RegisterSingleton<QualitySettingsMeasurementEnumerator>();
      RegisterSingleton<QualityControlAnalysis>();
      // ResultsFilesProvider and QualitySettingsMeasurementEnumerator are each registered as their
      // own type and again under a quality interface.
      RegisterSingleton<IQualityMeasurementProvider, ResultsFilesProvider>();
      RegisterSingleton<IQualityMeasurementEnumerator, QualitySettingsMeasurementEnumerator>();
      #endregion QualityControl

      DesktopServiceRegistration.RegisterContextHelp(this);

    }
    /// <summary>
    /// Frees the security manager client when one exists, then disposes the base container; further
    /// calls do nothing.
    /// </summary>
    public override void Dispose()
    {
      if (disposed)
        return;

      // Set before any cleanup, so a Dispose reached again during the steps below returns early
      // instead of disposing twice.
      disposed = true;

      //Dispose the Security client object, only when it was created and security is initialized
      if (this.IsRegistered<ISecurityClientCreated>())
      {
        // This check runs only after ISecurityClientCreated is found registered. A client is
        // therefore resolved for disposal only when it was created and security was initialized,
        // not built just to be thrown away.
        if (this.Resolve<IApplicationContext>().IsSecurityInitialized)
          this.Resolve<ISecurityManagerClient>().Dispose();
      }
      // Comes last so that the Resolve calls above run on a container that is not yet disposed.
      base.Dispose();
    }
  }
}

namespace App
{
  /// <summary>
  /// Answers whether measurement import requires certification from this PC, based on one
  /// permission check against the security manager.
  /// </summary>
  class CertificateValidationSettings : ICertificateValidationSettings
  {
    readonly ISecurityManagerClient Security;
    readonly bool localCertificateRequired;

    public CertificateValidationSettings(ISecurityManagerClient security)
    {
      // Rejects a null security manager before it is used for the permission check.
      if (security == null)
        throw new ArgumentNullException(nameof(security));

      Security = security;
      // showNotifications false makes a missing permission return false without a message.
      localCertificateRequired = Security.CanPerformOperation(
        Operations.ImportMeasurementRequiresCertificationFromThisPC, showNotifications: false);
    }

    /// <summary>
    /// Returns the value taken at construction; a permission change made afterwards is not
    /// reflected here.
    /// </summary>
    public bool IsLocalCertificateRequired =>
      localCertificateRequired;
  }
}
