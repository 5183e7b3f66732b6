/*
 * Base for the wizard step where the user sets how a selected file is parsed into cells.
 * Activation hands the shared import settings and a revalidation callback to the configuration
 * view model. Next is allowed only while those settings validate. Moving on opens a progress step
 * that stores the parse settings, builds the spreadsheet from the selected file, and asks the
 * subclass for the following step.
 */
using System;
using NormeRex.Data.Import;
using NormeRex.Desktop.Dialogs;
using NormeRex.PlugIns;

namespace NormeRex.Desktop.Wizard.Steps
{
    public abstract class ParseCellsSettingsStepViewModelBase : WizardStepViewModelBase
    {
        private readonly PreviewBuilder previewBuilder;
        private readonly ExcelTextImportConfigurationViewModel excelTextImportConfiguration;

        protected ParseCellsSettingsStepViewModelBase(IDependencyContainer container) : base(container)
        {
            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;
            previewBuilder = Container.Resolve<PreviewBuilder>();
            excelTextImportConfiguration = Container.Resolve<ExcelTextImportConfigurationViewModel>();
        }

        private PreviewBuilder PreviewBuilder
        {
            get { return previewBuilder; }
        }

        public ExcelTextImportConfigurationViewModel ExcelTextImportConfiguration
        {
            get { return excelTextImportConfiguration; }
        }

        protected abstract ImportWizardContextBase Settings { get; }

        public override void Activate()
        {
            base.Activate();
            ExcelTextImportConfiguration.Init(Settings, UpdateCanMoveNext);
        }

        /// <summary>
        /// Going back discards any parse settings stored by an earlier Next.
        /// </summary>
        protected override void OnMoveBack()
        {
            Settings.ParseSettings = null;
        }

        protected override bool CanMoveNext()
        {
            return ExcelTextImportConfiguration.Validate();
        }

        protected override void DoMoveNext()
        {
            RaiseNavigatingTo(StepFactory.CreateProgress(ParseSpreadsheet));
        }

        /// <summary>
        /// Runs as the progress step's work, and the step it returns is shown next. A
        /// CellsParseException message reaches the user as is, without a fix prompt or online
        /// button. Any other exception becomes a generic message, and the original is logged.
        /// </summary>
        private IWizardStep ParseSpreadsheet()
        {
            try
            {
                // Stored before the spreadsheet is built, so it stays set even when building
                // fails.
                Settings.ParseSettings = ExcelTextImportConfiguration.GetSettings();
                Settings.SpreadsheetFile = PreviewBuilder.CreateSpreadsheet(Settings.FileSelection, Settings.ParseSettings);
                return GetNextStep();
            }
            catch (CellsParseException ex)
            {
                Log.Error("Failed to create a spreadsheet file from " + Settings.GetDefaultMeasurementsFileName() + " using parse settings.", ex);
                return StepFactory.CreateFailure(new ErrorDetails(ex.Message)
                {
                    HideFixPrompt = true,
                    HideOnlineButton = true,
                });

            }
            catch (Exception ex)
            {
                var error = new ErrorDetails("An error occurred while parsing data, file does not contain valid Measurements data.");
                Log.Error(error.Message, ex);
                return StepFactory.CreateFailure(error);
            }
        }

        protected abstract IWizardStep GetNextStep();
    }
}
