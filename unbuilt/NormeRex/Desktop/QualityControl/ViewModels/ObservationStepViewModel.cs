/*
 * Drives the observation step of a quality-control wizard. It keeps an editable list of
 * observation rows and an XML text copy of the shared wizard settings, and keeps the two in step
 * according to which tab is selected. On construction it reads every results file named in the
 * settings to decide whether they all share the same matrix names; if they do, those matrices feed
 * a name combo in each row. Next, Back and report creation all pass through ValidateAndApply
 * first. The report command builds an XML report on a thread-pool thread, converts it to xlsx in
 * the reports folder, then opens it or shows an error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.AssayPackageManager;
using NormeRex.Common;
using NormeRex.Common.Desktop.Configuration;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.Desktop.QualityControl.Model;
using NormeRex.Desktop.QualityControl.Model.Helpers;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Shared;
using System.Windows;
using System.Globalization;
using NormeRex.Analysis.Expressions.Helpers;
using NormeRex.Common.Async;
using NormeRex.Desktop.Dialogs;
using NormeRex.ReportXmlConversion;

namespace NormeRex.Desktop.QualityControl.ViewModels
{
    public class ObservationStepViewModel : QualityControlWizardStepViewModelBase
    {
        /// <summary>
        /// After BuildObservationViewModels finishes, this list holds at least one row. Only the
        /// first row's CanRemove is updated here, and it is true exactly when two or more rows
        /// exist.
        /// </summary>
        private readonly ObservableCollection<RemovableObservationViewModel> observations =
            new ObservableCollection<RemovableObservationViewModel>();

        private bool useMatrixNamesCombo;
        private List<assayMatrix> assayMatrices;

        /// <summary>
        /// Matrices are collected before the rows are built because each row receives AssayMatrices
        /// when it is constructed. The XML text is serialized from the settings last, and the
        /// observation tab starts selected.
        /// </summary>
        public ObservationStepViewModel(QualityControlWizardContext context)
            : base(context)
        {
            IsNextButtonAvailable = true;
            IsBackButtonAvailable = true;

            NextCommand = new RelayCommand(NextCommandExecute);
            AddObservationCommand = new RelayCommand(AddObservationCommandExecute);
            CreateQcReportCommand = new RelayCommand(CreateQcReportCommandExecute);

            CollectAvailableAssayMatrices();
            BuildObservationViewModels();

            xmlSource = NormeRexObjectSerializer.SerializeToString(_context.Settings);
            IsObservationTabSelected = true;
        }

        public IEnumerable<RemovableObservationViewModel> Observations
        {
            get { return observations; }
        }

        public RelayCommand AddObservationCommand { get; private set; }

        public RelayCommand CreateQcReportCommand { get; private set; }


        public bool IsInMTAMode
        {
            get { return _context.IsInMTAMode; }
        }

        /// <summary>
        /// return true if the user has create QC report permissions
        /// </summary>
        public bool CanCreateQCNow
        {
            get {               
                    return EnhancedSecurity.CanPerformOperation(Operations.CreateQCNow, false, false);                
            }
        }

        public bool UseMatrixNamesCombo
        {
            get { return useMatrixNamesCombo; }
            set
            {
                useMatrixNamesCombo = value;
                RaisePropertyChanged(() => UseMatrixNamesCombo);

                // Assigned through the type name, so the flag is shared by every row instance
                // rather than set per row.
                RemovableObservationViewModel.UseMatrixNamesCombo = value;
            }
        }

        public List<assayMatrix> AssayMatrices
        {
            get { return assayMatrices; }
            private set
            {
                assayMatrices = value;
            }
        }

        /// <summary>
        /// Column header text: "Observation" in MTA mode, "XPath" otherwise.
        /// </summary>
        public string ExpressionHeader
        {
            get { return IsInMTAMode ? "Observation" : "XPath"; }
        }
        #region "Xml Tab Selectable Property"
        private bool isXmlTabSelected;
        public bool IsXmlTabSelected
        {
            get
            {
                return this.isXmlTabSelected;
            }
            set
            {
                this.isXmlTabSelected = value;
                this.RaisePropertyChanged(() => this.IsXmlTabSelected);
            }
        } 
        #endregion

        #region "Observation Tab Selectable Property"
        private bool isObservationTabSelected;
        public bool IsObservationTabSelected
        {
            get
            {                                
                return this.isObservationTabSelected;
            }
            set
            {
                this.isObservationTabSelected = value;
                this.RaisePropertyChanged(() => this.IsObservationTabSelected);
            }
        } 
        #endregion

        #region "Xml Source"
        private string xmlSource;
        public string XmlSource
        {
            get
            {
                return xmlSource;
            }
            set
            {
                xmlSource = value;
                this.RaisePropertyChanged(() => this.XmlSource);
            }
        }
        #endregion

        #region "IsActionInProgress"
        private bool isActionInProgress;
        public bool IsActionInProgress
        {
            get
            {
                return isActionInProgress;
            }
            set
            {
                isActionInProgress = value;
                this.RaisePropertyChanged(() => this.IsActionInProgress);
            }
        }
        #endregion

        /// <summary>
        /// A handler returns a validation message for the XML text, where empty means valid. With
        /// no handler, XmlValidate returns empty and the XML counts as valid. With several
        /// handlers, the multicast delegate yields only the last handler's result.
        /// </summary>
        public event Func<string> ValidateXmlSource;

        private string XmlValidate()
        {
            if(ValidateXmlSource == null) return string.Empty;
            return ValidateXmlSource();
        }

        /// <summary>
        /// With no results files, the current package matrices are used only when the list is
        /// non-empty; otherwise the combo flag keeps its false default. With files, the reference
        /// list is the package matrices or, failing those, the first file's matrices. Every file
        /// must then match the reference by position.
        /// </summary>
        private void CollectAvailableAssayMatrices()
        {
            var useCurrentPackage = true;

            var resultsFiles = _context.Settings.GetResultsFileList();

            if (resultsFiles.Count == 0)
            {
                if (_context.CurrentPackageMatrices != null && _context.CurrentPackageMatrices.Count > 0)
                {
                    AssayMatrices = _context.CurrentPackageMatrices;
                    UseMatrixNamesCombo = true;
                }

                return;
            }

            var referenceMatrices = _context.CurrentPackageMatrices ?? CollectMatrices(resultsFiles[0]);
            foreach (var resultFile in resultsFiles)
            {
                var matrices = CollectMatrices(resultFile);

                // A null list means the file could not be read, and that counts as a mismatch just
                // like a different matrix count.
                if (matrices == null || matrices.Count != referenceMatrices.Count)
                {
                    useCurrentPackage = false;
                    break;
                }

                // The indexed Where compares matrix i with reference i, case-insensitively under
                // the current culture, and an empty reference name always fails. For example,
                // reference [A, B] passes against [a, b] but fails against [B, A].
                if (matrices.Where((m, i) =>
                    string.IsNullOrEmpty(referenceMatrices[i].Name) ||
                    !string.Equals(referenceMatrices[i].Name, m.Name, StringComparison.CurrentCultureIgnoreCase)).Any())
                {
                    useCurrentPackage = false;
                    break;
                }
            }

            if (useCurrentPackage)
            {
                AssayMatrices = referenceMatrices;
            }
            
            // When the check fails, AssayMatrices is left as it was, which is null when called
            // from the constructor.
            UseMatrixNamesCombo = useCurrentPackage;
        }

        /// <summary>
        /// Copies the results file to a temporary path, unpacks it, takes the latest evaluation
        /// results, and deserializes their result file to read all assay matrices. Any exception
        /// returns null. The finally block disposes the unpacked results and deletes the temporary
        /// copy, ignoring delete failures.
        /// </summary>
        private List<assayMatrix> CollectMatrices(string resultFile)
        {
            var tempFile = FilePathHelper.Instance.GenerateTemporaryFilePath(".assay-results");
            IAssayPackageResults tempResult = null;

            try
            {
                EnhancedSecurity.ProtectedFileCopy(resultFile, tempFile, true, true);

                tempResult = AssayPackageManager.AssayPackageManager.UnPack(tempFile).Unwrap(r => r.LatestEvaluationResults);

                // Returns null when there are no latest evaluation results.
                return tempResult?.Latest == null
                    ? null
                    : NormeRexObjectSerializer.DeserializeFile<EvaluationResults>(tempResult.Latest.EvaluationResultFilePath).GetAssay().GetAllMatrices();
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                tempResult?.Dispose();

                try
                {
                    File.Delete(tempFile);
                }
                catch (Exception) {}
            }
        }

        /// <summary>
        /// Called from the constructor and after XML text has been applied to the settings, so it
        /// always rebuilds every row from the current context settings.
        /// </summary>
        private void BuildObservationViewModels()
        {
            observations.Clear();

            if (_context.Settings.Observations != null)
            {
                foreach (var observation in _context.Settings.Observations)
                {
                    var viewModel = new RemovableObservationViewModel(observation, AssayMatrices);
                    viewModel.ObservationRemoving += ObservationViewModel_ObservationRemoving;

                    observations.Add(viewModel);
                }
            }

            // create at least one observation for the QC
            if (!observations.Any())
            {
                // The generated row is not written into the settings until ApplyObservations runs.
                AddObservationCommandExecute();
            }

            // Because only the first row is updated, a lone row cannot be removed.
            observations[0].CanRemove = observations.Count >= 2;
        }

        private void ObservationViewModel_ObservationRemoving(object sender, EventArgs e)
        {
            var observation = sender as RemovableObservationViewModel;
            // The request is ignored for an unknown sender or when only one row remains, so the
            // list never becomes empty.
            if (observation == null || !observations.Contains(observation) || observations.Count < 2)
            {
                return;
            }

            // The handler is detached before removal so the removed row no longer reaches this
            // view model.
            observation.ObservationRemoving -= ObservationViewModel_ObservationRemoving;
            var t = observations.Remove(observation);

            observations[0].CanRemove = observations.Count >= 2;
        }

        private void NextCommandExecute()
        {
            // Non-silent validation has already shown a message on failure, so the step simply
            // stays put.
            if (!ValidateAndApply())
            {
                return;
            }

            // Show next step
            RaiseNavigatingTo(new FinishStepViewModel(_context));
        }

        protected override void BackCommandExecute()
        {
            // Validation runs silently and its result is ignored, so going back always happens;
            // invalid edits are simply not applied.
            ValidateAndApply(true);

            base.BackCommandExecute();
        }

        private void AddObservationCommandExecute()
        {
            // The number is the current count plus one. For instance, after removing the middle
            // row of three, the next row is named "Observation 3" again.
            var observationNumber = observations.Count + 1;
            var observation = new QualityControlObservation
            {
                IsExpressionXPathSpecified = !_context.IsInMTAMode,
                IsExpressionXPath = !_context.IsInMTAMode,
                Name = string.Format("Observation {0}", observationNumber),
                SDLimitsSpecified = true,
                SDLimits = 2
            };

            var viewModel = new RemovableObservationViewModel(observation, AssayMatrices);
            viewModel.ObservationRemoving += ObservationViewModel_ObservationRemoving;

            observations.Add(viewModel);

            observations[0].CanRemove = observations.Count >= 2;
        }

        private async void CreateQcReportCommandExecute()
        {
            // The permission is rechecked at execution time, independently of the CanCreateQCNow
            // binding.
            if (!EnhancedSecurity.CanPerformOperation(Operations.CreateQCNow, true, true)) 
                return;

            // Bridges the thread-pool work back to this async method. It completes with the report
            // path, or with null when an exception escapes the work item.
            var tcs = new TaskCompletionSource<string>();
            
            // Validation precedes the busy flag, so a failed validation leaves the UI idle.
            if (!ValidateAndApply()) return;

            IsActionInProgress = true;

            #region background task section

            var queued = ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                var path = AdminData.ReportsFolderPath;
                var fileName = "QC Report {0}";
                // Find a unique file name for the report
                var saveFileNameWithoutExtension = FilePathHelper.GenerateUniqueFileNameInFolder(
                    path, string.Format(fileName, DateTime.Now.Date.ToString("yyyy.MM.dd", CultureInfo.CurrentCulture)), ".xlsx", true);

                // Generate a temporary path for the report xml file
                var tempReportPath = Path.Combine(Path.GetTempPath(), string.Format("{0}{1}", Guid.NewGuid(), ".report.xml"));

                // Build report xml and save it to the temporary file
                var analysis = new QualityControlAnalysis(_context.Settings);
                var result = analysis.BuildXmlReport(tempReportPath);
                // When building fails, no conversion is attempted, but the path is still returned;
                // the existence check after the await then shows the error.
                if (result)
                {
                    // Transform the report xml into a xlsx file
                    try
                    {
                        Action<string, string> xmlReportConversion = (reportXmlFile, targetFile) =>
                            XmlConverter.Convert(reportXmlFile, targetFile, FileSaveFormat.XLSX, ConverterEngineType.Aspose, false);

                        // The conversion runs through ImpersonateAssayDataAction with the
                        // temporary XML and the target name. A conversion exception is logged and
                        // swallowed, so the work item still completes with the path.
                        EnhancedSecurity.ImpersonateAssayDataAction(
                            xmlReportConversion, tempReportPath, saveFileNameWithoutExtension);

                    }
                    catch (Exception ex)
                    {
                        Logger.Write.Error("Failed to create QC report.", ex);
                    }
                }

                // The temporary XML is removed whether or not conversion succeeded.
                CleanupTemporaryFile(tempReportPath);

                tcs.SetResult(saveFileNameWithoutExtension);
                }
                catch (Exception ex)
                {
                    Logger.Write.Error("Failed to create QC report.", ex);
                    // TrySetResult is used so that completing the source cannot throw again if it
                    // has already been completed.
                    tcs.TrySetResult(null);
                }
            });

            // The continuation resumes on the captured synchronization context, so the message box
            // and busy flag are touched from the calling thread.
            var reportFilePath = await tcs.Task;
            if (File.Exists(reportFilePath))
            {
                var p = System.Diagnostics.Process.Start(reportFilePath);
            }
            else
            {
                // Reached both on a null result and when the expected file does not exist.
                var messageResult = MessageBox.Show("Failed to create QC report. See details in log files.", "Quality Control Wizard", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Cleared in both branches, re-enabling the UI.
            IsActionInProgress = false;
            #endregion

        }


        /// <summary>
        /// Failures are logged as warnings and never propagated, so cleanup cannot abort report
        /// creation.
        /// </summary>
        private void CleanupTemporaryFile(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }
            catch (Exception ex)
            {
                Logger.Write.Warn(string.Format("Failed to cleanup temporary report xml file: {0}.", fileName), ex);
            }
        }

        private void ApplyObservations()
        {
            // Replaces the settings' observations with one model per row, in list order.
            _context.Settings.Observations = observations.Select(v => v.GetObservationModel()).ToArray();
        }

        public bool ValidateAndApplyObservations(bool silent = false)
        {
            // Any row with errors blocks the whole apply, and nothing in the settings changes.
            if (observations.Any(o => o.HasErrors))
            {
                if (!silent)
                {
                    var result = MessageBox.Show("Please provide valid data for each of the specified observations.", "Quality Control Wizard", MessageBoxButton.OK, MessageBoxImage.Hand);
                }

                return false;
            }

            ApplyObservations();

            // The field is written and the change raised separately, so the XML text reflects the
            // settings just applied.
            xmlSource = NormeRexObjectSerializer.SerializeToString(_context.Settings);
            this.RaisePropertyChanged(() => this.XmlSource);

            return true;
        }
        public bool ValidateAndApplyXmlSource(bool silent = false)
        {
            var validationMessage = XmlValidate();
            if (!string.IsNullOrEmpty(validationMessage))
            {
                if (!silent)
                {
                    var result = MessageBox.Show(validationMessage, "Quality Control Wizard", MessageBoxButton.OK, MessageBoxImage.Hand);
                }

                return false;
            }
            // Replaces the context settings with a newly deserialized object and rebuilds the rows
            // from it. The matrix list is not recollected.
            _context.Settings = NormeRexObjectSerializer.DeserializeString<Data.Xml.QualityControl>(XmlSource);
            BuildObservationViewModels();

            return true;
        }
        /// <summary>
        /// The selected tab sets the direction. On the XML tab, the XML is parsed and rows are
        /// rebuilt, then the rows are written back and reserialized. On the observation tab, rows
        /// are applied and reserialized, then that XML is validated and parsed back. With neither
        /// tab selected, it returns false.
        /// </summary>
        private bool ValidateAndApply(bool silent = false)
        {
             if ( IsXmlTabSelected)
             {
                 if(ValidateAndApplyXmlSource(silent))
                     return ValidateAndApplyObservations(silent);
                 return false;
             }
             if (IsObservationTabSelected)
             {
                 if (ValidateAndApplyObservations(silent))
                     return ValidateAndApplyXmlSource(silent);
                 return false;                 
             }
            return false;
        }
    }
}
