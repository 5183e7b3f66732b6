/*
 * Wires one assay protocol package into the desktop analysis: the constructor registers the hub in
 * the dependency container, resolves its collaborators, loads the protocol and its run details,
 * applies them to the layout and hooks layout events. After a calculation, SaveFirstResultsVersion
 * stores the protocol and results, SetCalculatedState records the calculated state and publishes
 * the report and flags, and the automatic export and print methods run on top of that. Flag
 * notifications are raised on the UI thread through delegate fields that back the IFlagging
 * events.
 */
using System;
using System.Linq;
using GalaSoft.MvvmLight.Threading;
using ImportWizard;
using NormeRex;
using NormeRex.Data;
using NormeRex.Data.Assays;
using NormeRex.Data.HeatmapSettings;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.Desktop.Reporting;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.PropertyGrid;
using NormeRex.PlugIns.Saam;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;
using NormeRex.PlugIns.Scripts;

namespace NormeRex.Desktop.Analysis.Core
{
	public sealed partial class AssayProtocolDataHub
		: MarshalByRefObject
		, IFlagging
		, ISections
		, IMatrixTransformAnalysisOperations
		, IAssayContent
		, IMeasurementsOperations
		, IDisposable
	{
		/// <summary>
		/// Backing store for FlaggedPositionsChanged; kept as a field so the UI-thread notifier can
		/// invoke it directly.
		/// </summary>
		private EventHandler<FlaggedPositionsChangedEventArgs> flaggedPositionsChangedHandler;

		/// <summary>
		/// Backing store for FlaggedDataUpdateRequired.
		/// </summary>
		private Action changedCallback;

		/// <summary>
		/// Backing store for FlaggedPointChanged, invoked only for an overted flag.
		/// </summary>
		private Action closedCallback;

		private EventHandler protocolChangedHandler;

		private bool hasPendingChanges;

		private AssayRunDetails currentRunDetails;

		private TableDataBuilder tableDataBuilder;

		private EventHandler<TransformParameterChangedEventArgs> transformParameterChangedHandler;

		private EventHandler<ContainerIDsChangedEventArgs> containerIdsChanged;

		private EventHandler<TweakSourcesChangedEventArgs> tweakSourcesChanged;

		private static readonly Version appVersion;

		private readonly DelayOperationEngine delayEngine;

		private TemplateWatcher templateWatcher;

		private bool disposed;

		private bool isValidated;

		private readonly IDependencyContainer container;

		private readonly PackageContent package;

		private readonly IAssayData assayData;

		private readonly INotificationService notificationService;

		private readonly AssayConfigLoader assayContent;

		private readonly HeatmapScaleSettings heatmapScaleSettings;

		private readonly ConfigSectionBase[] configSections;

		private readonly TransformParameterSection firstMatchingSection;

		private string bindingsConfigurationXml;

		private readonly LayoutManager layout;

		private readonly AnalysisRoutineWrapper analysis;

		private bool? saveChangesToProtocolOverride;

		private bool isCalculating;

		private IAssayPackageResultsVersion currentResultsVersion;

		private bool isAutoExportEnabled;

		private EventHandler calculatedHandler;

		private EventHandler<AnalysisReportUpdatedEventArgs> analysisReportUpdatedHandler;

		private EventHandler sectionsRefreshedHandler;

		private EventHandler layoutRefreshedHandler;

		private EventHandler<UpdateReason> updateReasonHandler;

		private EventHandler stateChangedHandler;

		private EventHandler resultsChangedHandler;

		private Action<string> statusMessageHandler;

		private Action refreshRequestedHandler;

		private EventHandler measurementsChangedHandler;

		private EventHandler<MTATransformRemovedEventArgs> transformRemovedHandler;

		private EventHandler<MTATransformInputChangedEventArgs> transformInputChangedHandler;

		private EventHandler<MeasurementsContainerCountChangedEventArgs> containerCountChangedHandler;

		private Action<bool> calculatedStateHandler;

		private EventHandler<string> errorRaised;

		private bool isExportRunning;

		private readonly SampleTableStore headerDataById = new SampleTableStore();

		private readonly HubState state = new HubState();

		/// <summary>
		/// Reads the application version once per type, shared by all hub instances.
		/// </summary>
		static AssayProtocolDataHub()
		{
			appVersion = ApplicationInformation.Version;
		}

		internal AssayProtocolDataHub(IDependencyContainer container)
		{
			DispatcherHelper.Initialize();

			this.container = container ?? throw new ArgumentNullException(nameof(container));
			// Both registrations come before the first Resolve, so the hub is already in the
			// container when the services below are resolved.
			Container.RegisterInstance(this);
			Container.RegisterInstance<IAssayContent>(this);

			this.assayContent = Container.Resolve<AssayConfigLoader>();

			this.assayData = this.Container.Resolve<IAssayData>();

			this.notificationService = this.Container.Resolve<INotificationService>();
			this.analysis = this.Container.Resolve<AnalysisRoutineWrapper>();

			// Any state change resets the current results version; the constructor sets it again
			// near its end.
			State.Changed += ResetCurrentResultsVersion;

			this.package = Container.Resolve<PackageContent>();

			// The snapshot is taken before the protocol is loaded into the assay content.
			ProtocolOperations.TakeSnapshot();
			AssayContent.LoadFromProtocol();
			// The hub's services (the QC gateway for this protocol's plug-in among them) once its configuration is read.
			RegisterServices();

			this.Log.Debug("Initializing sections...");
			// Sections are enumerated once into an array; firstMatchingSection is the first
			// TransformParameterSection that passes IsFirstMatchingSection, or null when none
			// does.
			this.configSections = AssayContent.EnumerateSections().ToArray();
			this.firstMatchingSection = this.configSections.OfType<TransformParameterSection>().FirstOrDefault(IsFirstMatchingSection);

			this.BindingsConfigurationXml = this.AssayContent.ReadBindingsFile();
			this.Container.RegisterInstance(this.Measurements);

			this.layout = container.Resolve<LayoutManager>();

			this.layout.ApplyConfiguration(this.Parameters);

			// Template edits are finished through FinishTemplateEdit when this engine's Elapsed
			// event fires, not at the moment each edit happens.
			delayEngine = new DelayOperationEngine(500);
			delayEngine.Elapsed += FinishTemplateEdit;

			string actualRunFilePath = this.Package.GetActualRunDetailsPath();

			// A saved run-details file is reused as is; without one, a fresh configuration is
			// built and only that branch pushes the current version settings.
			if (!string.IsNullOrEmpty(actualRunFilePath))
			{
				RunDetails = ModelSerializer.DeserializeFile<AssayRunDetails>(actualRunFilePath);
				ApplyRunDetails(RunDetails, false);
			}
			else
			{
				RunDetails = BuildInitialProtocolConfiguration();
				ApplyRunDetails(RunDetails, false);
				PushCurrentVersionSettings(false, false);
			}
			// These handlers are attached only after the run details are applied, so layout events
			// raised during that step do not reach them.
			this.layout.UserLayoutChanged += OnPlateLayoutChanged;
			this.layout.PlateDataContainerChanged += OnPlateAllChanged;
			this.layout.PlateDataContainerChanged += ReleaseExampleMeasurementHandler;
			this.layout.PlateDataFieldContainerChange += OnPlateFieldContainerChanged;

			Analysis.Initialize(Parameters.PluginAssembly, Parameters.PluginClass);
			// Defaults are linear, green-to-red and auto-scaled, then adjusted to the current
			// layout and active containers.
			this.heatmapScaleSettings = new HeatmapScaleSettings()
			{
				Function = MatrixViewHeatMapScaleFunction.Linear,
				Type = NormeRex.Data.HeatmapSettings.ScaleType.GreenToRed,
				AutoScale = true
			};
			HeatmapSettings.AdjustSettings(Layout.CurrentLayout, Layout.ActiveContainerCollection);

			// When NUV exists the state is marked unsaved, so NUV becomes current; otherwise the
			// choice follows the existing unsaved flag, and Latest is used when it is false.
			if (Package.Results != null)
			{
				if (Package.Results.NUV.Exists)
				{
					State.SetState(calculated: false, hasUnsavedChanges: true, protocolLoaded: true);
				}
				CurrentResultsVersion = State.HasUnsavedChanges ? Package.Results.NUV : Package.Results.Latest;
			}

			this.ProtocolOperationsPermissions.Refresh();

			State.RaiseStateChanged();

			this.Log.Debug("AssayProtocolDataHub constructed.");
		}

		/// <summary>
		/// Returns false on a failed version check, a failed results save or any exception; it
		/// throws only when no package is present.
		/// </summary>
		public bool SaveFirstResultsVersion(bool suppressNotifications)
		{
			if (Package == null)
			{
				throw new InvalidOperationException("Critical internal error: Package configuration is not valid.");
			}
			if (!ValidateProtocolVersion(false))
			{
				return false;
			}
			try
			{
				// The protocol file is written only when saving to the protocol is on, an original
				// path exists, the protocol is writable and the user may save it; if any of these
				// fails, the results are still saved.
				if (SaveChangesToProtocol)
				{
					if (!string.IsNullOrEmpty(Package.OriginalProtocolPath))
					{
						if (!Package.IsProtocolReadonly())
						{
							if (this.SecurityManager.CanPerformOperation(Operations.SaveProtocol))
							{
								this.SecurityManager.AddAuditTrailEntryOperation(Operations.SaveProtocol);
								SaveProtocolFile(this.Package.OriginalProtocolPath);
								NotifyProtocolSaved(Package.OriginalProtocolPath, suppressNotifications);
							}
						}
					}
				}
				if (!SaveResultsToDefaultPath(suppressNotifications, true, out string firstVersionResultsFolderPath))
				{
					return false;
				}
				this.Log.Debug("Protocol and the first results version are saved to " + firstVersionResultsFolderPath + ".");
				NotifyResultsSaved(firstVersionResultsFolderPath, suppressNotifications);
				return true;
			}
			catch (Exception exc)
			{
				this.Log.Error("Failed to save calculated package", exc);
				this.SaamProvider.Display(KnownNotifications.TargetResultsLocationInvalid, SaamMessageType.Error, true, true,
					"Failed to save assay results, review your current <a>Results Naming</a> settings.", new LinkAction(OnResultsNamingRequested));
				return false;
			}
		}

		/// <summary>
		/// Marks the state calculated and clears changes before the current version moves to
		/// Latest, the report is published and flag listeners are notified.
		/// </summary>
		public void SetCalculatedState(bool isFirstResultsVersion)
		{
			this.State.SetCalculatedState();
			this.State.ClearChanges();
			this.State.RaiseStateChanged();
			// The calculated-state callback runs only for results versions after the first.
			if (!isFirstResultsVersion)
			{
				calculatedStateHandler?.Invoke(true);
			}
			IAssayPackageResultsVersion latest = this.Package.Results.Latest;
			CurrentResultsVersion = latest;

			UpdateH5ItemNames();
			RaiseAnalysisReportUpdated(latest.ReportFilePath, latest.ReportSideFilePaths);
			NotifyFlaggedDataUpdate();

			this.SecurityManager.AddAuditTrailEntryOperation(Operations.Calculate, $"Results calculated (version {CurrentResultsVersion.Version})");
		}

		/// <summary>
		/// forceExport bypasses only the export-on-calculation flag; the license and permission
		/// checks still apply.
		/// </summary>
		internal void PerformAutomaticExportOnCalculation(bool isFirstResultsVersion, bool forceExport = false)
		{
			this.Log.Debug("Performing automatic export on calculation");
			if (Package.Protocol.ResultsExportConfigPaths == null || !Package.Protocol.ResultsExportConfigPaths.Any())
			{
				return;
			}
			// Each failing check returns from the method, so the remaining export paths in the
			// list are not processed.
			foreach (var exportFilePath in Package.Protocol.ResultsExportConfigPaths)
			{
				if (string.IsNullOrEmpty(exportFilePath))
				{
					return;
				}
				var export = ModelSerializer.DeserializeFile<ResultsExport>(exportFilePath);
				if (!export.ExportOnCalculation && !forceExport)
				{
					return;
				}
				if (!CanPerformCustomExport(export))
				{
					return;
				}
				if (!CanPerformExportOperation(export))
				{
					return;
				}

				PerformExpressionExport(export, exportFilePath, isFirstResultsVersion);
			}
		}

		/// <summary>
		/// A non-custom export always passes; a custom one needs the CustomExport license feature,
		/// else the restriction is raised and false returned.
		/// </summary>
		private bool CanPerformCustomExport(ResultsExport resultsExport)
		{
			bool isCustom = resultsExport.IsCustomExport();
			if (!isCustom || this.LicenseValidator.HasFeature(Features.CustomExport))
			{
				return true;
			}
			RaiseCustomExportRestricted();
			return false;
		}

		/// <summary>
		/// A denied operation is logged as a warning and the export is skipped without further
		/// notice.
		/// </summary>
		private bool CanPerformExportOperation(ResultsExport resultsExport)
		{
			Operation operation = resultsExport.GetOperation();
			if (!this.SecurityManager.CanPerformOperation(operation, true))
			{
				this.Log.Warn("You do not have permission to perform this operation" + Environment.NewLine + "(" + operation.Def + " " + operation.Op + ").");
				return false;
			}
			return true;
		}

		public void PerformAutomaticPrintOnCalculation(bool isFirstResultsVersion, bool isCommandLineArgInvocation, bool suppressNotifications = false)
		{
			if (isFirstResultsVersion)
			{
				// The XOR prints when exactly one flag is true: AutoPrint true from the UI prints,
				// AutoPrint false from the command line prints, and both true does not.
				bool shouldPrint = this.Parameters.AutoPrint ^ isCommandLineArgInvocation;
				if (shouldPrint)
				{
					IDisposable progressHandle = this.PopupNotificationService.Show("Report printing initiated.", "Auto Printing", NotificationType.Information);
					PerformPrintToPrinterOperation(suppressNotifications);
				}
			}
		}

		/// <summary>
		/// Builds a file-target export request with an empty second argument and hands it to the
		/// reporting service.
		/// </summary>
		private ExportOutcome PerformExport(string exportDestination)
		{
			var exportRequest = new ExportRequest(new ResultsExport() { TargetType = ResultsExportTargetType.File }, string.Empty, exportDestination, true);
			return Reporting.RunExport(exportRequest);
		}

		/// <summary>
		/// Resolved from the container on every access, not cached.
		/// </summary>
		private IProtocolContext ProtocolContext => this.Container.Resolve<IProtocolContext>();

		#region IFlagging
		public event EventHandler<FlaggedPositionsChangedEventArgs> FlaggedPositionsChanged
		{
			add { flaggedPositionsChangedHandler += value; }
			remove { flaggedPositionsChangedHandler -= value; }
		}

		public event Action FlaggedDataUpdateRequired
		{
			add { changedCallback += value; }
			remove { changedCallback -= value; }
		}

		public event Action FlaggedPointChanged
		{
			add { closedCallback += value; }
			remove { closedCallback -= value; }
		}

		/// <summary>
		/// All run on the UI thread: the flagged positions' listeners first (flagOverted is the
		/// position path's forceClearFlagView), then the data-update callback; the flag-overted
		/// callback fires after it, and only when flagOverted is true.
		/// </summary>
		private void NotifyFlaggedDataUpdateUI(bool flagOverted)
		{
			RunOnUIThread(() =>
			{
				flaggedPositionsChangedHandler?.Invoke(this, new FlaggedPositionsChangedEventArgs(flagOverted));
				changedCallback?.Invoke();

				if (flagOverted)
				{
					closedCallback?.Invoke();
				}
			});
		}

		private void NotifyFlaggedDataUpdate()
		{
			RunOnUIThread(RaiseChanged);
		}

		private void NotifyFlagOverted()
		{
			RunOnUIThread(RaiseClosed);
		}

		/// <summary>
		/// A null flag array counts as not flagged; otherwise every stored reference is scanned
		/// with Equals.
		/// </summary>
		public bool IsFlagged(DataPointReference reference)
		{
			DataPointReference[] dataPointReferences = GetFlags();
			return dataPointReferences != null && dataPointReferences.Any(r => r.Equals(reference));
		}

		/// <summary>
		/// Wraps the single reference in an array and delegates to the array overload.
		/// </summary>
		public void SetFlagged(FlagReference flagReference)
		{
			SetFlagged(flagReference.AsArray());
		}
		#endregion

	}
}
