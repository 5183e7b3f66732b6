/*
 * Shows a protocol wizard step in which the user reviews the data being built: layout, supported
 * measurements, plate containers, field containers, container IDs and merged metadata, all read
 * once from the context's builder in the constructor. The Next command resets the folder-poll
 * snippet settings to their defaults. If auto-import is being configured, it then goes to a
 * progress step that checks the FolderPoll version. Otherwise it goes straight to the protocol
 * name step.
 */
using Microsoft.Win32;
using NormeRex.Common;
using NormeRex.Common.Configuration;
using NormeRex.Common.ExceptionManagement;
using NormeRex.Data;
using NormeRex.Data.AssaySignal;
using NormeRex.Data.Exceptions;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Layout.Well;
using NormeRex.Data.Persistence;
using NormeRex.Data.Persistence.Packgen;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.Data.Persistence.Procedures;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Data.Persistence.Saveable;
using NormeRex.Desktop.Dialogs.Helpers;
using NormeRex.Desktop.MeasurementsEditor;
using NormeRex.Desktop.PropertyEditor;
using NormeRex.Desktop.PropertyEditor.ViewModels;
using NormeRex.Desktop.SeriesTableEditor;
using NormeRex.Desktop.Shared;
using NormeRex.ImportMethods;
using NormeRex.ReportConverter;
using System;
using System.Collections.Generic;
using NormeRex.Desktop.Wizard.Steps;
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Security;

namespace NormeRex.Desktop.ProtocolWizard.ViewModels
{
    public class DataReviewStepViewModel : ProtocolWizardStepViewModelBase
    {
        #region fields

        private readonly AutoImportConfigurationViewModel _autoImportConfigurationViewModel;
        private readonly BaseLayout _layout;
        private readonly SupportedMeasurements _measurements;
        private readonly Containers<double> _containers;
        private readonly FieldContainers _fieldContainers;
        private readonly IEnumerable<MetaData> _metadataEnum;
        private readonly bool _isSourceTabAllowed;
        private readonly string _measurementsSource;
        private readonly IEnumerable<string> _containerIDs;
        /// <summary>
        /// Evaluated once per instance, before the constructor body runs, so a change in
        /// permissions later does not update an open step.
        /// </summary>
        private readonly bool _isFieldDataReadOnly = !EnhancedSecurity.CanPerformOperation(Operations.EditFieldData);

        #endregion

        #region constructors

        public DataReviewStepViewModel(ProtocolWizardContext context)
            : base(context)
        {
            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;
            NextCommand = new RelayCommand(() =>
                {
                    // Runs on every press of Next, before the branch, so both routes start from
                    // the default snippet settings.
                    _context.FolderPollSnippetSettings = AssayFolderPollSnippetSettings.Default;
                    // The auto-import view model exists only when an import method was used, so
                    // the null check sends protocols without an import source to the name step.
                    if (AutoImportConfiguration != null && AutoImportConfiguration.ShouldConfigureAutoImport)
                    {
                        // The progress step gets AttemptToValidateFolderPollVersion as its work.
                        // That method decides whether the next step is the integration step or its
                        // error step.
                        var wizardStep = new ProgressStepViewModel(_context, AttemptToValidateFolderPollVersion);
                        RaiseNavigatingTo(wizardStep);
                    }
                    else
                        RaiseNavigatingTo(new ProtocolNameStepViewModel(_context));
                });

            _layout = _context.Builder.Layout;
            _containers = _context.Builder.Containers;
            _fieldContainers = _context.Builder.FieldContainers;
            _containerIDs = _context.Builder.ContainerIDs;
            _measurements = context.GenerateSupportedMeasurements();
            _metadataEnum = LoadMetaDataEnum();
            // The source tab needs both an import method and a single raw file. A multi-file
            // selection disables it even when an import method exists.
            _isSourceTabAllowed = HasImportSource &&
                !_context.RawFilesSelection.IsMultipleFileSelection;
            // Must come after the previous assignment, because IsSourceTabAllowed reads that
            // field; in the other order the source would always be empty.
            _measurementsSource = IsSourceTabAllowed ? _context.RawFilesSelection.SingleFilePath : string.Empty;
            if (HasImportSource)
                _autoImportConfigurationViewModel = new AutoImportConfigurationViewModel(context.RawFilesSelection, persistSnippetSettings: true); 
        }

        #endregion

        #region public properties

        public bool UsePlexContainers
        {
            get { return _context.Builder.UsePlexContainers; }
        }

        public bool HasImportSource
        {
            get { return _context.ImportMethodUsed != null;}
        }

        public AutoImportConfigurationViewModel AutoImportConfiguration
        {
            get { return _autoImportConfigurationViewModel; }
        }

        public BaseLayout Layout
        {
            get { return _layout; }
        }
        public SupportedMeasurements Measurements
        {
            get { return _measurements; }
        }

        public Containers<double> Containers
        {
            get { return _containers; }
        }

        public FieldContainers FieldContainers
        {
            get { return _fieldContainers; }
        }
        
        public bool IsFieldDataReadOnly
        {
            get { return _isFieldDataReadOnly; }
        }

        public bool HasMultiplePlates
        {
            // True only for two or more containers; zero or one gives false.
            get { return _containers.Count > 1; }
        }

        public IEnumerable<MetaData> Meta
        {
            get { return _metadataEnum; }
        }

        public bool IsSourceTabAllowed
        {
            get { return _isSourceTabAllowed; }
        }

        /// <summary>
        /// This property returns an empty string, if the source tab is NOT allowed. Otherwise it
        /// returns the path of the single source file.
        /// </summary>
        public string MeasurementsSource
        {
            get { return _measurementsSource; }
        }

        public IEnumerable<string> ContainerIDs
        {
            get { return _containerIDs; }
        }

        #endregion

        #region private methods

        private IEnumerable<MetaData> LoadMetaDataEnum()
        {
            return _context.GetAllMetaDataMerged();
        }

        #endregion

        #region private methods

        /// <summary>
        /// Returns the next wizard step, or null with errorMessage set when validation throws. In
        /// that case the exception message is the text passed back to the progress step.
        /// </summary>
        private NormeRex.Desktop.Dialogs.WizardStepViewModelBase AttemptToValidateFolderPollVersion(out string errorMessage)
        {
            // Left null on both non-exception paths, valid and invalid, so a non-null message
            // signals only an unexpected failure.
            errorMessage = null;

            Logger.Write.Debug("Navigated to FP validation progress step.");

            FolderPollIntegration.ValidationResult validationResult;
            try
            {
                validationResult = FolderPollIntegration.ValidateFolderPollVersion();
            }
            catch (Exception ex)
            {
                Logger.Write.Error("FolderPoll integration validation failed unexpectedly.", ex);
                errorMessage = ex.Message;
                return null;
            }

            Logger.Write.Debug(string.Format("FP validation: {0}", validationResult));
            // A valid result leads to the integration step built from the context. An invalid one
            // leads to the error step, which receives the validation result itself. Both are
            // created through ThreadingHelper.CreateWizardStepInUIThread.
            return validationResult.IsValid
                ? ThreadingHelper.CreateWizardStepInUIThread<FolderPollIntegrationStepViewModel>(_context)
                : ThreadingHelper.CreateWizardStepInUIThread<FolderPollIntegrationErrorStepViewModel>(validationResult);
        }

        #endregion

    }
}
