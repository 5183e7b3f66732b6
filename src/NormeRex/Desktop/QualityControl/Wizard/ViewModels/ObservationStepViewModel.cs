/*
 * Lets the user edit quality-control observations either as a grid of observation rows or as raw
 * XML of the shared `_context.Settings`, and keeps the two views in step. The view whose tab is
 * selected is applied first and the other is then rebuilt from it, through `MoveNext`. The Next,
 * Back and create-report actions all go through `MoveNext`. Report creation runs on a background
 * task over a macro-expanded clone of the settings. It writes a merged report XML to a sandbox
 * path, converts that file to an xlsx workbook in the reports folder, deletes the temporary XML
 * and opens the workbook.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Threading;
using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.QualityControl;
using NormeRex.ReportXmlConversion;

namespace NormeRex.Desktop.QualityControl.Wizard.ViewModels
{
    public class ObservationStepViewModel : QualityControlWizardStepViewModelBase
    {
        private readonly ObservableCollection<ObservationViewModel> observations = new ObservableCollection<ObservationViewModel>();

        /// <summary>
        /// Passed to every new `ObservationViewModel`. It is null whenever the matrix-name combo is
        /// not used, and it is only assigned in `OnContextMeasurementsChanged`, so that method must
        /// run before rows are built.
        /// </summary>
        private List<Matrix> matrixNames;

        private bool useMatrixNamesCombo;

        private bool isXmlTabSelected;

        private bool isObservationTabSelected;

        private readonly string qualityControlSchemaBundle;

        private string xmlSource;

        private bool isActionInProgress;

        private readonly RelayCommand addObservationCommand;

        private readonly RelayCommand createQcReportCommand;

        public ObservationStepViewModel(IDependencyContainer container)
            : base(container)
        {
            IsNextButtonAvailable = true;
            IsBackButtonAvailable = true;
            addObservationCommand = new RelayCommand(AddObservation);
            createQcReportCommand = new RelayCommand(CreateQcReport);
            removeCommand = new RelayCommand<ObservationViewModel>(Remove, CanRemoveObservation);
            observations.CollectionChanged += ObservationsCollectionChanged;

            // The order matters: the measurement pass sets `IsExpressionSupported` and
            // `matrixNames`, which `OnContextParsed` then reads when it builds each row.
            OnContextMeasurementsChanged();
            OnContextParsed();
            xmlSource = ModelSerializer.SerializeToString(_context.Settings);
            IsObservationTabSelected = true;

            qualityControlSchemaBundle = SchemaBundles.GetQualityControlSchemaBundle();
        }

        public IEnumerable<ObservationViewModel> Observations
        {
            get { return observations; }
        }

        public bool CanCreateQCNow
        {
            get { return EnhancedSecurity.CanPerformOperation(Operations.CreateQCNow); }
        }

        public bool UseMatrixNamesCombo
        {
            get => useMatrixNamesCombo;
            private set
            {
                useMatrixNamesCombo = value;
                RaisePropertyChanged(() => UseMatrixNamesCombo);
            }
        }

        public bool IsInMTAMode
        {
            get { return _context.IsExpressionSupported; }
        }

        public string ExpressionHeader
        {
            get { return _context.IsExpressionSupported ? "Observation" : "XPath"; }
        }

        /// <summary>
        /// A column is shown as soon as at least one row offers it; `OnObservationChanged` and
        /// collection changes re-raise this so the grid refreshes.
        /// </summary>
        public bool IsTargetColumnAvailable
        {
            get { return this.observations.Any(o => o.IsTargetExpressionAvailable); }
        }

        public bool IsChartTitleColumnAvailable
        {
            get { return this.observations.Any(o => o.IsChartTitleAvailable); }
        }

        public bool IsXmlTabSelected
        {
            get => isXmlTabSelected;
            set
            {
                isXmlTabSelected = value;
                RaisePropertyChanged(() => IsXmlTabSelected);
            }
        }

        public bool IsObservationTabSelected
        {
            get => isObservationTabSelected;
            set
            {
                isObservationTabSelected = value;
                RaisePropertyChanged(() => IsObservationTabSelected);
            }
        }

        public string QualityControlSchemaBundle
        {
            get { return qualityControlSchemaBundle; }
        }

        public string XmlSource
        {
            get => xmlSource;
            set
            {
                xmlSource = value;
                RaisePropertyChanged(() => XmlSource);
            }
        }

        public bool IsActionInProgress
        {
            get { return isActionInProgress; }
            set
            {
                isActionInProgress = value;
                RaisePropertyChanged(() => IsActionInProgress);
            }
        }

        /// <summary>
        /// Requires at least two rows, so the last remaining observation can never be removed;
        /// collection changes re-raise it.
        /// </summary>
        public bool CanRemove
        {
            get { return observations.Count >= 2; }
        }

        public RelayCommand AddObservationCommand
        {
            get { return addObservationCommand; }
        }

        public RelayCommand CreateQcReportCommand
        {
            get { return createQcReportCommand; }
        }

        /// <summary>
        /// The returned string is the validation error, and null or empty means valid. With several
        /// subscribers, delegate invocation returns only the last handler's result.
        /// </summary>
        public event Func<string> ValidateXmlSource;

        private string RaiseValidateXmlSource()
        {
            // With no subscriber the XML counts as valid.
            return ValidateXmlSource == null ? string.Empty : ValidateXmlSource();
        }

        public RelayCommand<ObservationViewModel> RemoveCommand
        {
            get { return removeCommand; }
        }

        /// <summary>
        /// The permission check comes first, then `MoveNext` applies the active tab; if either
        /// fails, no analysis is run. `IsActionInProgress` brackets the background work, and
        /// because `GenerateQcReport` catches every exception, the flag is reset after the await.
        /// </summary>
        private async void CreateQcReport()
        {
            if (EnhancedSecurity.CanPerformOperation(Operations.CreateQCNow, true, true) == false ||
                this.MoveNext() == false)
            {
                return;
            }

            IsActionInProgress = true;
            await Task.Run(GenerateQcReport);
            IsActionInProgress = false;
        }

        private void GenerateQcReport()
        {
            try
            {
                this.GenerateQcReportCore();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);
            }
        }

        private void GenerateQcReportCore()
        {
            QcConfiguration qcConfiguration = new QcConfiguration(true);
            QualityControlAnalysis analysis = this.Container.Resolve<QualityControlAnalysis>();
            NormeRex.Data.Xml.QualityControl qualityControl = GetUseableQualityControl();
            // The analysis runs on a macro-expanded clone, so the settings shown in the grid and
            // the XML tab keep their macros.
            QualityControlAnalysisResult result = analysis.PerformAnalysis(qualityControl, qcConfiguration);

            if (result.IsSuccess == false)
            {
                // This code runs inside `Task.Run`, so the warning is marshalled to the UI thread.
                DispatcherHelper.CheckBeginInvokeOnUI(() => this.ShowWarning(result.ErrorMessage));
            }
            else
            {
                GenerateQualityControlReport(result);
            }
        }

        private void GenerateQualityControlReport(QualityControlAnalysisResult qualityControlAnalysisResult)
        {
            string workbookFilePath = GetReportFilePath();
            string reportFilePath = Sandbox.GeneratePath(".report.xml");

            // The converter works on file paths, so the merged report is first serialized to a
            // temporary sandbox file.
            Report report = qualityControlAnalysisResult.GenerateMergedReport();
            ModelSerializer.SerializeToFile(report, reportFilePath);

            // Conversion failures are logged rather than thrown, so the temporary file is still
            // deleted. `RunQcReport` then decides success only by whether the workbook file
            // exists.
            RunQCReportConversion(reportFilePath, workbookFilePath);

            DeleteReportFilePath(reportFilePath);

            RunQcReport(workbookFilePath);
        }

        private void RunQcReport(string workbookFilePath)
        {
            if (File.Exists(workbookFilePath) == true)
            {
                System.Diagnostics.Process.Start(workbookFilePath);
            }
            else
            {
                this.ShowWarning("Failed to create QC report. See details in log files.");
            }
        }

        private void RunQCReportConversion(string reportFilePath, string workbookFilePath)
        {
            try
            {
                FileOperations.Execute<string>(ConvertReport, reportFilePath, workbookFilePath);
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to create QC report.", ex);
            }
        }

        private void ConvertReport(string reportFilePath, string workbookFilePath)
        {
            ReportConverter.Convert(
                reportFilePath,
                workbookFilePath,
                FileSaveFormat.Xlsx,
                ConverterEngineType.Excel,
                TargetType.Export);
        }

        private string GetReportFilePath()
        {
            // The workbook name carries today's date formatted as year.month.day, and
            // `Paths.GenerateUnique` picks a unique name in the reports folder.
            return Paths.GenerateUnique(AssayData.ReportsFolderPath, $"QC Report {DateTime.Now.Date:yyyy.MM.dd}", ".xlsx", true);
        }

        private NormeRex.Data.Xml.QualityControl GetUseableQualityControl()
        {
            // Cloned so that applying macros never changes `_context.Settings` itself.
            NormeRex.Data.Xml.QualityControl qualityControl = ModelSerializer.Clone(_context.Settings);

            QualityControlMacrosReplacer macrosReplacer = this.Container.Resolve<QualityControlMacrosReplacer>();
            macrosReplacer.ApplyMacros(qualityControl);
            return qualityControl;
        }

        private void DeleteReportFilePath(string reportFilePath)
        {
            try
            {
                if (File.Exists(reportFilePath) == true)
                {
                    File.Delete(reportFilePath);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("Failed to cleanup temporary report xml file: " + reportFilePath + ".", ex);
            }
        }

        private void OnObservationChanged()
        {
            this.RaisePropertyChanged(() => IsTargetColumnAvailable);
            this.RaisePropertyChanged(() => IsChartTitleColumnAvailable);
        }

        private readonly RelayCommand<ObservationViewModel> removeCommand;

        private void Remove(ObservationViewModel observationViewModel)
        {
            // Unsubscribing keeps a removed row from still raising column-visibility updates.
            observationViewModel.SelectedOutputTypeChanged -= OnObservationChanged;
            observations.Remove(observationViewModel);
        }

        private bool CanRemoveObservation(ObservationViewModel observation)
        {
            // The `Contains` check rejects a null parameter or a row from another list, and
            // `CanRemove` keeps at least one row.
            return observations.Contains(observation) && CanRemove;
        }

        private void ObservationsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            this.RaisePropertyChanged(() => CanRemove);
            this.RaisePropertyChanged(() => IsTargetColumnAvailable);
            this.RaisePropertyChanged(() => IsChartTitleColumnAvailable);
        }

        private void OnContextMeasurementsChanged()
        {
            // With no measurements the method returns early, leaving `IsExpressionSupported`,
            // `UseMatrixNamesCombo` and `matrixNames` as they were.
            List<IQualityMeasurement> measurements = GetSelectedAndCurrentMeasurements();

            if (measurements.Any() == false)
            {
                return;
            }

            IQualityMeasurement firstMeasurement = measurements[0];
            // Expressions are supported only if every measurement supports them; a single
            // XPath-only measurement switches the whole step to XPath.
            _context.IsExpressionSupported = measurements.All(m => m.IsExpressionSupported);

            RaisePropertyChanged(() => ExpressionHeader);
            RaisePropertyChanged(() => IsInMTAMode);

            // The combo is used only when expressions are supported and every measurement is
            // compatible with the first one; the first is included in the check and is tested
            // against itself.
            UseMatrixNamesCombo = _context.IsExpressionSupported == true && measurements.All(firstMeasurement.IsCompatibleWith) == true;

            if (UseMatrixNamesCombo == false)
            {
                matrixNames = null;
                return;
            }

            // The available matrix names come from the first measurement alone, which is
            // acceptable because all of them were just found compatible with it.
            matrixNames = firstMeasurement.GetAvailableMatrices();
        }

        private List<IQualityMeasurement> GetSelectedAndCurrentMeasurements()
        {
            IQualityMeasurementProvider qualityMeasurementProvider = this.Container.Resolve<IQualityMeasurementProvider>();

            IQualityMeasurement[] currentIndividualMeasurements =
                _context.CurrentMeasurement != null
                    ? new[] { _context.CurrentMeasurement }
                    : Array.Empty<IQualityMeasurement>();

            // `Except` drops the current measurement from the provider's list and `Union` appends
            // it once at the end; both also remove duplicates. For example, provider [A, B, C]
            // with current B gives [A, C] and then [A, C, B].
            return qualityMeasurementProvider.GetMeasurements(this.GetUseableQualityControl())
                .Except(currentIndividualMeasurements)
                .Union(currentIndividualMeasurements)
                .ToList();
        }

        private void OnContextParsed()
        {
            // Clearing raises `CollectionChanged`, so `CanRemove` and the column flags are
            // refreshed before the rows are rebuilt.
            observations.Clear();

            if (_context.Settings.Observations != null)
            {
                foreach (ObservationSettings observationSettings in _context.Settings.Observations)
                {
                    // The XPath flag is overwritten from the current context, so settings parsed
                    // from XML follow the measurements' capability rather than their stored value.
                    SetIsExpressionXPath(observationSettings);

                    ObservationViewModel observationViewModel = new ObservationViewModel(Container, observationSettings, matrixNames);
                    observationViewModel.SelectedOutputTypeChanged += OnObservationChanged;
                    observations.Add(observationViewModel);
                }
            }

            // The grid is never left empty; an empty or missing observation list yields one
            // default row.
            if (observations.Any() == false)
            {
                AddObservation();
            }
        }

        protected override void DoMoveNext()
        {
            if (MoveNext() == false)
            {
                return;
            }

            // Navigation happens only after the active tab has been applied successfully, with
            // warnings shown.
            RaiseNavigatingTo(this.Container.Resolve<FinishStepViewModel>());
        }

        protected override void OnMoveBack()
        {
            // Going back applies the active tab silently, so valid edits are kept and invalid ones
            // produce no warning.
            bool moved = MoveNext(true);
        }

        private void AddObservation()
        {
            ObservationSettings observationSettings = CreateObservationSettings();
            
            SetIsExpressionXPath(observationSettings);

            ObservationViewModel observationViewModel = new ObservationViewModel(Container, observationSettings, matrixNames);
            observationViewModel.SelectedOutputTypeChanged += OnObservationChanged;
            observations.Add(observationViewModel);
        }

        private ObservationSettings CreateObservationSettings()
        {
            return new ObservationSettings
                {
                    Name = string.Format("Observation {0}", observations.Count + 1),
                    SDLimitsSpecified = true,
                    SDLimits = 2
                };
        }

        private void SetIsExpressionXPath(ObservationSettings observationSettings)
        {
            // Rows use XPath exactly when the measurements do not support expressions.
            observationSettings.IsExpressionXPath = !_context.IsExpressionSupported;
        }

        public bool ValidateAndApplyObservations(bool silent = false)
        {
            if (TryValidateAndApplyObservations(out string errorMessage) == false)
            {
                if (silent == false)
                {
                    this.ShowWarning(errorMessage);
                }

                return false;
            }

            MergeObservations();
            // The field is set and the change is then raised by hand, so the XML tab reflects the
            // rows just merged into the settings.
            xmlSource = ModelSerializer.SerializeToString(_context.Settings);
            RaisePropertyChanged(() => XmlSource);

            return true;
        }

        private bool TryValidateAndApplyObservations(out string errorMessage)
        {
            // A single row with errors fails the whole step, before names are compared.
            if (this.observations.Any(o => o.HasErrors))
            {
                {
                    errorMessage = "Please provide valid data for each of the specified observations.";
                    return false;
                }
            }

            if (AreObservationNamesUnique() == false)
            {
                errorMessage = "Observation names must be unique.";
                return false;
            }

            errorMessage = null;
            return true;
        }

        private bool AreObservationNamesUnique()
        {
            // Spaces are stripped before comparing, so "Obs 1" and "Obs1" count as duplicates.
            return observations.Select(o => o.Name.Replace(" ", string.Empty)).Distinct().Count() == observations.Count;
        }

        private void MergeObservations()
        {
            // The settings' observation array is replaced as a whole, in grid row order.
            _context.Settings.Observations = observations.Select(observation => observation.GetObservationModel()).ToArray();
        }

        public bool ValidateAndApplyXmlSource(bool silent = false)
        {
            string validationError = RaiseValidateXmlSource();

            if (string.IsNullOrEmpty(validationError) == false)
            {
                if (silent == false)
                {
                    this.ShowWarning(validationError);
                }

                return false;
            }

            // The order matters: the context is parsed first, then the measurement-dependent flags
            // are recomputed from the new settings, and the grid is rebuilt with them.
            _context.ParseSettings(XmlSource);

            // Runs on the newly parsed settings so that `matrixNames` and the XPath flag are
            // current when `OnContextParsed` recreates the rows.
            OnContextMeasurementsChanged();
            OnContextParsed();

            return true;
        }

        private void ShowWarning(string validationError)
        {
            // The single caller on a background thread reaches this helper through
            // `CheckBeginInvokeOnUI`.
            MessageBoxManager.Show(
                validationError,
                "Quality Control Wizard",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Hand);
        }

        /// <summary>
        /// The selected tab is applied first and the other view is then refreshed from it. On the
        /// XML tab the XML is parsed, the rows are rebuilt and then merged back and reserialized.
        /// On the observation tab the rows are merged into the settings and serialized, and that
        /// XML is then validated and parsed to rebuild the rows. `&amp;&amp;` stops at the first
        /// failure, and `back` makes both steps silent.
        /// </summary>
        private bool MoveNext(bool back = false)
        {
            if (IsXmlTabSelected)
            {
                return ValidateAndApplyXmlSource(back) && ValidateAndApplyObservations(back);
            }

            if (IsObservationTabSelected)
            {
                return ValidateAndApplyObservations(back) && ValidateAndApplyXmlSource(back);
            }

            // When neither tab is flagged, nothing is applied and navigation is refused.
            return false;
        }
    }
}
