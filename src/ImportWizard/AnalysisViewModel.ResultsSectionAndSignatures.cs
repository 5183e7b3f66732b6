/*
 * Handles the analysis view model's section switching, the loading and rewiring of the results
 * section, a modal library-curve details wizard, and signature and save-permission checks.
 * LoadReport validates the report path, creates or reuses the results section, detaches its old
 * handlers, initializes it, reattaches them and then selects it. SwitchActiveSection moves
 * activation between sections and keeps TransformChartIndex in step with whether a Container2 is
 * entered or left. Dispose unhooks from DataHub and disposes every section held in sectionsById.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using NormeRex;
using NormeRex.Common.Desktop.Interfaces;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Analysis.ViewModels;
using NormeRex.Desktop.Analysis.ViewModels.ConfigSections;
using NormeRex.Desktop.Dialogs;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Saam;
using NormeRex.PlugIns.Signatures;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;

#endregion

namespace ImportWizard
{
	/// <summary>
	/// Analysis view model.
	/// </summary>
	internal sealed partial class AnalysisViewModel : ViewModelBase, NormeRex.PlugIns.IObserver<ICustomNames>, IDisposable
	{
		#region Methods (private)

		/// <summary>
		/// Stores the version and then raises change notifications for the purge/rollback flags and
		/// both selection properties, so bindings on all four re-read their values.
		/// </summary>
		void SetSelectedVersion(VersionItemViewModel version)
		{
			selectedVersion = version;

			RaisePropertyChanged(() => IsPurgeEnable);
			RaisePropertyChanged(() => IsRollbackEnable);
			RaisePropertyChanged(() => SelectedVersion);
			RaisePropertyChanged(() => SelectedVersionIndex);
		}

		/// <summary>
		/// Entering a Container2 requests a calculation and copies its selected chart tab into
		/// TransformChartIndex. Leaving a Container2 for any other section raises the
		/// results-signature change and resets the index to -1. Going from one Container2 to
		/// another runs only the entering branch, because of the early return.
		/// </summary>
		void SwitchActiveSection(AssaySectionViewModel? previousSection, AssaySectionViewModel? section)
		{
			if (previousSection is not null)
			{
				Log.Debug($"Deactivating section {previousSection.Id}-{previousSection.CustomName}");
				previousSection.IsActivated = false;
			}

			// A null target only deactivates the previous section.
			if (section is null)
			{
				return;
			}
			
			Log.Debug($"Activating section {section.Id}-{section.CustomName}");
			section.IsActivated = true;

			var transformsSection = section as Container2;
			if (transformsSection is not null)
			{
				RaiseCalculationRequested();
				TransformChartIndex = transformsSection.SelectedChartTabIndex;
				return;
			}
			
			var previousTransformsSection = previousSection as Container2;
			if (previousTransformsSection is not null)
			{
				RaiseResultsSignaturesChanged();
				TransformChartIndex = -1;
			}
		}

		/// <summary>
		/// Disables the section before dropping the reference, and does nothing when no results
		/// section is attached.
		/// </summary>
		void DetachResultsSection()
		{
			if (ResultsSection is null)
			{
				return;
			}

			ResultsSection.IsEnabled = false;
			ResultsSection = null;
		}
		
        /// <summary>
        /// content is the report file path, and the method throws before touching any state when
        /// that file is missing. On the first load a section is appended through the factory. The
        /// reference is then taken from sectionsById under InputMeasurements as a Container2.
        /// </summary>
        void LoadReport(string content, IEnumerable<string> matrices)
        {
            if (!File.Exists(content))
            {
                throw new AssayPackageIOException("Report file was not found in an expected location. The package may be damaged or invalid.", "Protocol");
            }

            Mode = ExportTarget.Results;

			if (ResultsSection is null)
			{
				Log.Debug("New Results section is created.");
                
                AppendSection(SectionFactory.CreateResultsSection());
                ResultsSection = CreateResultsSection();
			}
			else
			{
				// On reuse, the handlers are removed and the actions replaced with no-ops before
				// Initialize runs, so the previous wiring cannot act on the section while it is
				// rebuilt.
				ResultsSection.ChartTabIndexChanged -= OnChartTabIndexChanged;
				ResultsSection.ResultConfigLoaded   -= RaiseResultsChanged;

				ResultsSection.GraphSelectedAction = (transformId, graphId) => { };
              
				ResultsSection.LibraryLookupAction = (id) => { };
			}

			// Create sections and tabs.
			ResultsSection.Initialize(content, matrices, IsSelectedVersionLatest);
			// Reattaches the handlers removed in the reuse branch, so each one is subscribed once
			// whichever branch ran.
			ResultsSection.ChartTabIndexChanged += OnChartTabIndexChanged;
			ResultsSection.ResultConfigLoaded   += RaiseResultsChanged;
			ResultsSection.InitializeChartTabItems();

            ResultsSection.IsEnabled                   = true;
            // The properties panel shows only when the local setting and availability are both
            // true. Whether it can be shown follows availability alone.
            ResultsSection.AnalysisControlShowProperties = LocalSettingsProvider.ShowPropertiesPanel && PropertiesPanelAvailable;
            ResultsSection.AnalysisControlCanShowProperties = PropertiesPanelAvailable;
            ResultsSection.GraphSelectedAction = SaveToLibrary;
            
            ResultsSection.LibraryLookupAction = ShowLibraryCurveDetails;
			
            // Selection comes last, after the section is enabled and wired.
            SelectedSection = ResultsSection;
        }

        Container2 CreateResultsSection()
        {
	        return GetSection<Container2>(assaySectionID.InputMeasurements);
        }

        /// <summary>
        /// Returns default when the id is absent or the stored section is of another type.
        /// </summary>
        TResult? GetSection<TResult>(assaySectionID id) where TResult : AssaySectionViewModel
        {
	        return sectionsById.ContainsKey(id) && sectionsById[id] is TResult result ? result : default;
        }

		/// <summary>
		/// Re-raises ResultConfigLoaded as closed, with this view model as sender and empty args.
		/// </summary>
		void RaiseResultsChanged(object? sender, EventArgs e)
		{
			closed?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Keeps TransformChartIndex synced with the results section's active chart tab.
		/// </summary>
		void OnChartTabIndexChanged(object sender, ChartTabIndexChangedEventArgs e)
		{
			TransformChartIndex = e.Transform;
		}

		/// <summary>
		/// The child container is disposed on every exit, including the early return. Dialog
		/// services are registered into it, the library step is resolved and given the curve path,
		/// and the step is handed to the wizard. The window is then shown modally.
		/// </summary>
		void ShowLibraryCurveDetails(int transformID)
		{
			using var container = Container.CreateChildContainer();

			if (!TryGetLibraryCurvePath(transformID, out var curveFilePath))
			{
				return;
			}

			RegisterDialogServices(container);

			var libraryStep = container.Resolve<LibraryCurveDetailsStepViewModel>();
			libraryStep.Init(curveFilePath);

			var vm = container.Resolve<WizardViewModel>();

			vm.IconPath = "../../Assets/Images/export16.png";
			vm.Title    = "Library Curve Details";

			vm.Init(libraryStep);

			var dialog = CreateDialogWindow(container);
			dialog.ShowDialog();
		}

		/// <summary>
		/// The path comes from the transform's settings only when they are a library standard-curve
		/// fit; otherwise it is null. File.Exists(null) returns false, so a missing setting also
		/// shows the warning and yields false.
		/// </summary>
		bool TryGetLibraryCurvePath(int transformID, out string? curveFilePath)
		{
			var transformation = DataHub.GetMTATransform(transformID);
			var transformSettings = transformation.Settings.Item as TransformSettingsStandardCurveFitFromLibrary;
			curveFilePath = transformSettings?.CurveFilePath;

			if (File.Exists(curveFilePath))
			{
				return true;
			}

			var content = 
				string.Concat(
					"The library curve file cannot be found at:",
					Environment.NewLine,
					curveFilePath,
					Environment.NewLine,
					"Please update the transform setting to specify the location of this file or provide an alternative and then try again.");
				
			var result = MessageBoxManager.Show(content, "Library Curve Details", MessageBoxButton.OK, MessageBoxImage.Warning, Owner);

			return false;
		}

		/// <summary>
		/// Owning the window by Owner ties the modal dialog to the host window.
		/// </summary>
		WizardMainWindow CreateDialogWindow(IDependencyContainer container)
		{
			var result = container.Resolve<WizardMainWindow>();
			result.Owner = Owner;

			return result;
		}

		/// <summary>
		/// Registrations go into the given child container, leaving the parent container's
		/// registrations unchanged. HostStateManager is registered under its own type and two
		/// interfaces, and WizardMainWindow under its own type and IMainWindow.
		/// </summary>
		void RegisterDialogServices(IDependencyContainer childContainer)
		{
			childContainer.RegisterSingleton<HostStateManager>();
			childContainer.RegisterSingleton<IHostState, HostStateManager>();
			childContainer.RegisterSingleton<IHostStateManager, HostStateManager>();

			childContainer.RegisterSingleton<WizardViewModel>();
			childContainer.RegisterSingleton<WizardMainWindow>();
			childContainer.RegisterSingleton<IMainWindow, WizardMainWindow>();
		}

		/// <summary>Retrieves the MatrixTransform Editor configuration XML text.</summary>
		/// <param name="xml">[out] The configuration text on success; null otherwise.</param>
		/// <returns>True on success; false otherwise</returns>
		bool TryGetMatrixTransformXml(out string? xml)
        {
            xml = null;

            // The plugin name is compared exactly and case-sensitively; for any other plugin xml
            // stays null and false is returned.
            if (DataHub.Parameters.PluginAssembly.Equals("MatrixTransform"))
            {
                return MatrixTransformXmlHelper.TryGetMatrixTransformXmlFromAssay(XmlSource, out xml);
            }
        
            return false;
        }

        #endregion

        #region Methods (public)

        /// <summary>Change Processed</summary>
        /// <param name="value">The value.</param>
        public void OnChanged(ICustomNames value)
        {
            // A null name leaves the current value, so an update can change one name without
            // clearing the other.
            if (value.CustomGroupName is not null)
                CustomGroupName = value.CustomGroupName;
            
            if (value.CustomButtonName is not null)
                CustomButtonName = value.CustomButtonName;
        }

        /// <inheritdoc />
        /// <summary>Performs application-defined tasks associated with
        /// freeing, releasing, or resetting unmanaged resources.</summary>
        public void Dispose()
        {
            // Handlers are unhooked and sections disposed before the DataHub subscription; the
            // null check covers a subscription that was never created.
            DataHub.Analysis.Initialized -= OnRoutineChanged;

            foreach (var configSection in sectionsById.Values)
            {
                configSection.Dispose();
            }

            dataHubSubscription?.Dispose();
        }
        
        #endregion

        #region Signatures and saving (private)

        bool GetCanViewProtocolSignatures()
        {
	        return CanViewProtocolSignatures;
        }

        bool GetCanViewResultsSignatures()
        {
	        return CanViewResultsSignatures;
        }

        void RaiseReportFilePathChanged()
        {
	        RaisePropertyChanged("ReportFilePath");
        }

        bool AreSignaturesValid(string path)
        {
	        return ElectronicSignatures.ValidateSignatures(path) == SignaturesState.Valid;
        }

        /// <summary>
        /// Picks the protocol or results notification, flag and sign action. When signatures cannot
        /// be viewed, a warning with a "Sign now" link is shown; otherwise the notification is
        /// removed. With isProtocol false and CanViewResultsSignatures false, ResultsNotSigned is
        /// shown and the link calls SignResultsNow.
        /// </summary>
        void NotifySignatureState(bool isProtocol)
        {
	        var notification = isProtocol ? KnownNotifications.ProtocolNotSigned : KnownNotifications.ResultsNotSigned;
	        var canViewSignatures = isProtocol ? CanViewProtocolSignatures : CanViewResultsSignatures;
	        var signAction = isProtocol ? new LinkAction(SignProtocolNow) : new LinkAction(SignResultsNow);

	        if (!canViewSignatures)
	        {
		        var message = notification.Description + " <a>Sign now</a>";
		        SaamProvider.Display(notification, SaamMessageType.Warning, true, false, message, new[] { signAction });
		        return;
	        }

	        SaamProvider.Remove(notification);
        }

        /// <summary>
        /// The link text passed by the notification is ignored, and these handlers just start
        /// signing.
        /// </summary>
        void SignProtocolNow(string content)
        {
	        SignProtocol();
        }

        void SignResultsNow(string content)
        {
	        SignResults();
        }

        void UpgradeLicense(string content)
        {
	        LicenseDetails.UpgradeLicenseCommand.Execute(null);
        }

        /// <summary>
        /// Saving is allowed when protocol changes aren't being saved or the operation is
        /// permitted. Otherwise the forbidden message is shown as a side effect and false is
        /// returned.
        /// </summary>
        bool CanSaveProtocol()
        {
	        if (!SaveChangesToProtocol || CanPerformSaveProtocolOperation)
	        {
		        return true;
	        }

	        ShowSaveForbiddenProtocol();
	        return false;
        }

        /// <summary>
        /// Unlike protocol saving, only CanPerformSaveResultsOperation decides here.
        /// </summary>
        bool CanSaveResults()
        {
	        if (CanPerformSaveResultsOperation)
	        {
		        return true;
	        }

	        ShowSaveForbiddenResult();
	        return false;
        }

        void ScheduleRefresh()
        {
            // Runs RefreshAsync at once when already on the UI thread, otherwise queues it on the
            // dispatcher.
            DispatcherHelper.CheckBeginInvokeOnUI(RefreshAsync);
        }

        void Recalculate()
        {
            var success = Calculator.Calculate(true);
        }

        void SaveDataHub() => DataHub.Save(false);

        /// <summary>
        /// Forwards the event's internal-changes flag to NotifyEditedState with true as the second
        /// argument.
        /// </summary>
        void OnDataChanged(object? sender, DataChangeEventArgs e)
        {
            NotifyEditedState(e.InternalChanges, true);
        }

        #endregion
    }
}
