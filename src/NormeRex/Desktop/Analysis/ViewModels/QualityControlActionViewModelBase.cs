using System;
using ImportWizard;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.QualityControl;
using NormeRex.Desktop.QualityControl.Wizard;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Controls.Ribbon;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Packages;
using NormeRex.QualityControl;

namespace NormeRex.Desktop.Analysis.ViewModels;

/// <summary>
/// Base class for actions dealing with Quality Control.
/// </summary>
public abstract class QualityControlActionViewModelBase : ActionRibbonButtonViewModel, NormeRex.PlugIns.IObserver<NormeRex.Data.Xml.QualityControl>
{
	private readonly IDependencyContainer container;
	private readonly IProcessorDataFactory processorDataFactory;
	private readonly IAnalysisContextFactory analysisContextFactory;
	private readonly IDisposable qualityControlObserverHandle;

	/// <summary>
	/// Initializes a new instance of the <see cref="QualityControlActionViewModelBase"/> class.
	/// </summary>
	/// <param name="container">The dependency container</param>
	protected QualityControlActionViewModelBase(IDependencyContainer container)
	{
		this.container = container ?? throw new ArgumentNullException(nameof(container));
		processorDataFactory = Container.Resolve<IProcessorDataFactory>();
		analysisContextFactory = Container.Resolve<IAnalysisContextFactory>();
		// The subscription handle is kept as a field for the object's lifetime, so the view model
		// keeps receiving QC change notices.
		qualityControlObserverHandle = Container.Resolve<IQCGateway>().Subscribe(this);
		// The current QC value is pushed once at construction, so derived classes start in step
		// without waiting for the first change. OnChanged is abstract, so it runs before any
		// derived constructor body.
		OnChanged(ProtocolQCGateway.Get());
	}

	/// <summary>
	/// Gets the dependency container.
	/// </summary>
	protected IDependencyContainer Container => container;

	/// <summary>
	/// Gets the data hub associated with the currently opened protocol, if any.
	/// </summary>
	protected AssayProtocolDataHub DataHub => Container.Resolve<AssayProtocolDataHub>();

	/// <summary>
	/// Gets the security manager client.
	/// </summary>
	protected ISecurityManagerClient Security => Container.Resolve<ISecurityManagerClient>();

	/// <summary>
	/// Gets the results naming provider.
	/// </summary>
	protected IResultsNamingProvider ResultsNamingProvider => Container.Resolve<IResultsNamingProvider>();

	/// <summary>
	/// Gets the main window.
	/// </summary>
	protected IMainWindow MainWindow => Container.Resolve<IMainWindow>();

	/// <summary>
	/// Gets the protocol QC gateway.
	/// </summary>
	protected IProtocolQCGateway ProtocolQCGateway => Container.Resolve<IProtocolQCGateway>();

	/// <summary>
	/// Gets the quality control wizard.
	/// </summary>
	protected QualityControlWizard QualityControlWizard => Container.Resolve<QualityControlWizard>();

	/// <summary>
	/// Gets the processor data factory associated with the open protocol.
	/// </summary>
	protected IProcessorDataFactory ProcessorDataFactory => processorDataFactory;

	/// <summary>
	/// Gets the analysis context factory associated with the open protocol.
	/// </summary>
	protected IAnalysisContextFactory AnalysisContextFactory => analysisContextFactory;

	/// <summary>
	/// Gets the quality control observer handle.
	/// </summary>
	private IDisposable QualityControlObserverHandle => qualityControlObserverHandle;

	/// <summary>
	/// Gets a <see cref="QualityControlWizardSettings"/> object based on the current context.
	/// </summary>
	/// <returns>Quality control wizard settings</returns>
	protected QualityControlWizardSettings GetQualityControlWizardSettings()
	{
		// A new data source and quality measurement are built on every call, so they reflect the
		// current naming and report context.
		return new QualityControlWizardSettings(MainWindow.Self, createDataSource(), createQualityMeasurement());
	}

	/// <summary>
	/// Handles a quality control wizard result.
	/// </summary>
	/// <param name="result">The Quality Control Wizard result to be handled</param>
	protected void HandleResult(QualityControlWizardResult result)
	{
		// The gateway is updated before the audit entry. An entry is written only when the wizard
		// both succeeded and saved a file.
		updateProtocolQC(result);
		if (result.IsSuccess)
		{
			if (result.IsSaved)
			{
				Security.AddAuditTrailEntryOperation(Operations.EditProtocolQC, $"QC Settings file saved: {result.QcFilePath}");
			}
		}
	}

	private void updateProtocolQC(QualityControlWizardResult wizardResult)
	{
		// We update the QC Gateway
		if (wizardResult.IsSuccess)
		{
			ProtocolQCGateway.Set(wizardResult.Settings, wizardResult.AddQcToReport);
			// Marking the package as edited makes the new QC settings part of the protocol that
			// will be saved.
			DataHub.RaisePackageEdited(false, false, true);
		}
	}

	/// <summary>
	/// Creates a <see cref="QualityControlDataSource"/> instance based on the current naming settings.
	/// </summary>
	/// <returns>Quality control data source</returns>
	private QualityControlDataSource createDataSource()
	{
		var namingSettings = ResultsNamingProvider.ParseNamingSettings();
		// The trailing "*" matches every file whose name starts with the configured results name,
		// for example "Run*" matches "Run_01" and "Run_02".
		return QualityControlDataSource.FromFolder(namingSettings.Folder, namingSettings.FileName + "*");
	}

	/// <summary>
	/// Creates a <see cref="IQualityMeasurement"/> instance based on the current report context.
	/// </summary>
	/// <returns>Quality Measurement</returns>
	private IQualityMeasurement createQualityMeasurement()
	{
		var reportContext = new ReportContext(Container);
		return ResultsQualityMeasurement.CreateCurrent(ProcessorDataFactory, AnalysisContextFactory, reportContext.ReportFilePath, reportContext.ResultsFilePath, reportContext.Assay);
	}

	/// <inheritdoc/>
	public abstract void OnChanged(NormeRex.Data.Xml.QualityControl value);
}
