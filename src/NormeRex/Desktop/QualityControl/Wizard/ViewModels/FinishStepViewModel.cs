/*
 * Drives the last step of the quality control wizard, where the user picks whether QC settings go
 * into the report and whether, and where, they are saved as a .qc.xml file. The constructor seeds
 * this state from the shared wizard context. The validation rules check the path against
 * SaveToFile. The finish handler writes the settings to disk, copies the outcome back into the
 * context and then asks the wizard to close.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq.Expressions;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Common;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Validation;

namespace NormeRex.Desktop.QualityControl.Wizard.ViewModels
{
    public class FinishStepViewModel : QualityControlWizardStepViewModelBase
    {
        /// <summary>
        /// Resolved from the container on each access rather than cached in a field.
        /// </summary>
        private IProtocolQCGateway QCGateway => Container.Resolve<IProtocolQCGateway>();

        private bool addQCToReport;
        private bool saveToFile;
        private string qcFilePath;

        private readonly RelayCommand browseCommand;


        /// <summary>
        /// Initializes a new instance of the <see cref="FinishStepViewModel"/> class.
        /// </summary>
        /// <param name="container">Dependency container.</param>
        public FinishStepViewModel(IDependencyContainer container) : base(container)
        {
            IsFinishButtonAvailable = true;
            IsBackButtonAvailable = true;
            FinishCommand = new RelayCommand(FinishCommandHandler);


            SetupValidationRules();

            // Report inclusion starts checked only when the context holds a temporary QC path and
            // the gateway says QC is included; a real saved path starts unchecked.
            AddQCToReport = _context.IsQCTempPath && QCGateway.IsIncludedToReport();

            // With no path in the context, SaveToFile stays false and QCFilePath stays null.
            if (!string.IsNullOrEmpty(_context.QCFilePath))
            {
                SaveToFile = !_context.IsQCTempPath;
                // A temporary path is never shown: it gives SaveToFile false with the default file
                // name, while a real path gives SaveToFile true with that path.
                QCFilePath = _context.IsQCTempPath ? Constants.DefaultQCFileName : _context.QCFilePath;

            }

            browseCommand = new RelayCommand(BrowseCommandHandler);
        }

        /// <summary>
        /// Gets/sets AddQCToReport.
        /// </summary>
        public bool AddQCToReport
        {
            get { return addQCToReport; }
            set
            {
                addQCToReport = value;
                RaisePropertyChanged(() => AddQCToReport);
            }
        }


        /// <summary>
        /// Gets/sets SaveToFile.
        /// </summary>
        public bool SaveToFile
        {
            get { return saveToFile; }
            set
            {
                saveToFile = value;
                RaisePropertyChanged(() => SaveToFile);
                // QCFilePath is re-raised because its validation rules read SaveToFile, so
                // toggling saving must re-check the path.
                RaisePropertyChanged(() => QCFilePath);
            }
        }
        

        /// <summary>
        /// Gets path to qc file where to save QC.
        /// </summary>
        public string QCFilePath
        {
            get { return qcFilePath;  }
            set
            {
                qcFilePath = value;
                RaisePropertyChanged(() => QCFilePath);
            }
        }

        /// <summary>
        /// Returns true if qc settings can be added to report.
        /// </summary>
        public bool IsAddToReportAvailable
        {
            // Depends only on how the wizard was opened, not on the AddQCToReport value.
            get { return _context.IsOpenedFromMAA; }
        }


        /// <summary>
        /// Gets BrowseCommand.
        /// </summary>
        public RelayCommand BrowseCommand
        {
            get { return browseCommand; }
        }


        private void BrowseCommandHandler()
        {
            // The dialog opens in the folder of the current path when that path validates,
            // otherwise in the assay QC folder.
            string initialFile = IsValidPath(QCFilePath) ? Path.GetDirectoryName(QCFilePath) : AssayData.QualityControlFolderPath;
            string path;
            if (FileDialog.TrySaveFile(initialFile,
                out path, 
                filter:"Quality Control Files (*.qc.xml)|*.qc.xml", 
                fileName: Constants.DefaultQCFileName))
            {
                // Only a confirmed dialog changes the path; cancelling keeps the previous value.
                QCFilePath = path;
            }
        }

        private bool IsValidPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return false;

            // The error text is discarded; only pass or fail matters here.
            return Paths.TryValidate(path, false, false, out var _);

        }

        private void SetupValidationRules()
        {
            // Built with !SaveToFile as its condition; its check runs Paths.TryValidate and
            // reports the error only in the error provider.
            var qcFilePathRule = new ConditionalValidationRule(() => !SaveToFile,
                () =>
                {
                    if (Paths.TryValidate(QCFilePath, false, false, out var error))
                    {
                        return ValidationResult.Success();
                    }

                    return ValidationResult.Failed(error, ErrorType.VisibleInErrorProviderOnly);
                });

            Expression<Func<string>> qcFilePathValidationExpression = () => QCFilePath;
            // Three rules on QCFilePath; the first two pass outright when saving is off. With
            // saving on, a null path fails both, and EndsWith is case-sensitive, so "a.QC.XML"
            // fails the extension rule.
            AddRule(qcFilePathValidationExpression,
                new ValidationRule(() => SaveToFile ? !string.IsNullOrEmpty(QCFilePath) : true, () => "* Please provide a valid path to a file."),
                new ValidationRule(() => SaveToFile ? QCFilePath?.EndsWith(".qc.xml") ?? false : true, () => "* Please specify a file with '.qc.xml' extension."),
                    qcFilePathRule);
        }



        private void FinishCommandHandler()
        {
            // Any validation error blocks finishing: the Error text is shown and the wizard stays
            // open.
            if (HasErrors)
            {
                MessageBoxManager.Show(Error, "Quality Control Wizard", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Stored before the save attempt, so the report flag is kept even if writing the file
            // fails.
            _context.AddQCContentToReport = AddQCToReport;
            if (SaveToFile)
            {
                try
                {
                    FileOperations.Serialize(QCFilePath, _context.Settings);
                    // The context path and IsSaved change only after Serialize returns, so a
                    // failed write leaves the old context path in place.
                    _context.QCFilePath = QCFilePath;
                    _context.IsSaved = true;

                }
                catch (Exception e)
                {
                    Logger.Error($"Failed to save quality control settings to file: {QCFilePath}.", e);
                    MessageBoxManager.Show($"Failed to create file {Path.GetFileName(QCFilePath)}.\n{e.Message}", "Quality Control Wizard", MessageBoxButton.OK, MessageBoxImage.Error);
                    _context.IsSaved = false;
                    // Returning here skips RaiseClosing, leaving the wizard open for another try.
                    return;
                }
         




            }
            else
            {
               // The context path is left untouched; only the saved flag is cleared.
               _context.IsSaved = false;
            }

            // Reached only after a successful save or with saving off.
            RaiseClosing(true);

        }

        /// <summary>
        /// Optional handler for custom action when moving back from a step.
        /// </summary>
        protected override void OnMoveBack()
        {
            // Going back clears the path; if SaveToFile is still on when the user returns, the
            // empty-path rule fails until a new file is chosen.
            QCFilePath = string.Empty;
        }
    }
}
