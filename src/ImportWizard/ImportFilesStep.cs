/*
 * Runs the file-selection page of an import wizard. A selector view model collects the files, and
 * each change to its configuration checks again whether a list-type target has a single CSV
 * selection that can reuse a saved "<target>.import.xml" configuration. _supportsAutomaticImport
 * carries that decision from the configuration handler to step creation and to the existing-config
 * import. Moving next stores the selection and a preview in the shared Context. It then opens
 * either delimiter setup or a progress step running PerformImport. That method tries the saved
 * configuration first, then manual cell/parse setup, and otherwise a fresh import whose result is
 * mapped to the next step or a failure.
 */
namespace ImportWizard
{
    using System;
    using System.IO;
    using System.Linq;
    using JetBrains.Annotations;
    using NormeRex.Data;
    using NormeRex.Data.Import;
    using NormeRex.Desktop.Analysis.Helpers;
    using NormeRex.Desktop.Dialogs;
    using NormeRex.Desktop.DataImport;
    using NormeRex.Desktop.Wizard.Steps;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.DataImport;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.ImportMethod;
    using NormeRex.PlugIns.Logging;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns.Licensing;

    internal class ImportFilesStep : ImportIntegrityStepViewModel
    {
        [NotNull] private readonly IImportManager _importManager;

        /// <summary>
        /// Set only by CheckAutomaticImport, and false until a list-type selection without errors
        /// has been checked. A later check that returns early keeps the previous value.
        /// </summary>
        private bool _supportsAutomaticImport;

        [NotNull]
        public DataFilesSelectorViewModel Selector { get; }

        /// <summary>
        /// Resolved from the container on every access instead of being held in a field, like
        /// NonMeasurementsImporter below.
        /// </summary>
        [NotNull]
        private SignatureImportRunner MeasurementsImporter
        {
            get { return Container.Resolve<SignatureImportRunner>(); }
        }

        [NotNull]
        private StandardImportRunner NonMeasurementsImporter
        {
            get { return Container.Resolve<StandardImportRunner>(); }
        }

        [NotNull, ItemNotNull]
        private PreviewBuilder PreviewBuilder { get; }

        public ImportFilesStep(IDependencyContainer container) : base(container)
        {
            _importManager = Container.Resolve<IImportManager>();
            PreviewBuilder = Container.Resolve<PreviewBuilder>();

            // HasExistingConfiguration reads Context, so the base constructor must already have
            // set it. The handler is attached only after the selector is built, so its initial
            // state does not pass through CheckAutomaticImport here.
            Selector = new DataFilesSelectorViewModel(container, DataHub.Layout.IsInMultipleContainerMode, Context.Target.DataType, HasExistingConfiguration());
            Selector.ConfigurationChanged += OnConfigurationChanged;

            // Cancel and Finish are hidden on this page, so the user leaves it through Back or
            // Next.
            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;
            IsCancelButtonAvailable = false;
            IsFinishButtonAvailable = false;
        }

        private void OnConfigurationChanged([NotNull] object sender, [NotNull] EventArgs e)
        {
            CheckAutomaticImport();
        }

        private void CheckAutomaticImport()
        {
            // When the selector has errors or the target is not a list type, the flag and the
            // selector's config options are left as they were.
            if (Selector.HasErrors)
                return;
            if (!DataTypeHelper.IsList(Context.Target.DataType))
                return;


            ImportSource selection = Selector.GetImportFilesSelection();
            // For example, one file "data.CSV" qualifies because the extension check ignores case.
            // Two CSV files do not, because IsSingle is false.
            _supportsAutomaticImport = CheckSelectionSupportAutomaticImport(selection);
            if (_supportsAutomaticImport)
            {
                // The checkbox starts ticked exactly when a saved configuration is found.
                Selector.UseExistingImportConfig =
                    Selector.ImportConfigExists = HasExistingConfiguration();

                Selector.ImportConfigText = string.Concat("Use existing ",
                    ImportTargetExtensions.GetDataImportTargetName(Context.Target), " import configuration for CSV files");
            }
            else
            {
                Selector.UseExistingImportConfig = Selector.ImportConfigExists = false;
            }
        }

        private bool CheckSelectionSupportAutomaticImport([NotNull] ImportSource selection)
        {
            // Path.GetExtension returns an empty string for a path with no extension, and that
            // fails the comparison.
            if (!selection.IsSingle)
                return false;
            var extension = Path.GetExtension(selection.File.Path);
            return extension.Equals(".csv", StringComparison.OrdinalIgnoreCase);
        }

        private bool HasExistingConfiguration()
        {
            bool hasAccessToConfig = false;
            // For list targets, predefined settings given without KeepExistingConfiguration make
            // this report no saved file, even if one exists.
            if (DataTypeHelper.IsList(Context.Target.DataType))
            {
                if (!Context.KeepExistingConfiguration)
                {
                    if (Context.PredefinedImportSettings != null)
                        return false;
                }
            }

            // Matching uses the file name only and ignores case. For a target named "Orders", a
            // protocol path ending in "ORDERS.import.xml" in any folder counts.
            var importConfigFile = string.Concat(Context.Target.ImportTargetName, ".import.xml");
            if (Package.Protocol.ImportFilePaths.Any(path => string.Equals(System.IO.Path.GetFileName(path), importConfigFile, StringComparison.OrdinalIgnoreCase)))
                hasAccessToConfig = true;
            return hasAccessToConfig;
        }

        protected override void DoMoveNext()
        {
            // When validation fails, the wizard stays on this page and nothing is written to
            // Context.
            if (!Selector.ValidateConfiguration("Import Wizard"))
                return;

            Context.FileSelection = Selector.GetImportFilesSelection();
            // The preview is built from the selection stored on the line above, so these two
            // assignments must stay in this order.
            Context.PreviewFile = this.PreviewBuilder.CreatePreview(Context.FileSelection);
            RaiseNavigatingTo(CreateNextStep());
        }

        [NotNull]
        private IWizardStep CreateNextStep()
        {
            // Only a list target with a single CSV selection and the saved config unticked goes to
            // the delimiter step. Every other case imports directly under a progress step that
            // calls PerformImport.
            if (!DataTypeHelper.IsList(Context.Target.DataType) || (!_supportsAutomaticImport || Selector.UseExistingImportConfig))
                return StepFactory.CreateProgress(PerformImport);

            return StepFactory.Create<DelimiterStepViewModel>();
        }

        [CanBeNull]
        private IWizardStep PerformImport()
        {
            // A null from ImportWithExistingConfig means the target matched neither
            // existing-config branch, so control falls through to the routes below.
            if (Selector.UseExistingImportConfig)
            {
                var existingConfigStep = ImportWithExistingConfig();
                if (existingConfigStep != null)
                    return existingConfigStep;
            }

            if (Selector.AutoImportMeasurementsEnabled)
            {
                // With auto-import available but not chosen, and the CanExportTransforms feature
                // absent, no import runs here. Instead the user goes to manual setup: parse
                // settings for non-Excel files, a cell selection step for Excel.
                if (!Selector.AutoImportMeasurements && !LicenseValidator.HasFeature(Features.CanExportTransforms))
                {
                    if (Context.IsTargetMeasurements)
                    {
                        // A measurements target continues manually only when HasEndpointOnly
                        // holds; otherwise the wizard fails with the context's
                        // unsupported-measurements error.
                        if (!Context.Measurements.HasEndpointOnly())
                            return StepFactory.CreateFailure(Context.GetUnsupportedMeasurementsError());

                        if (!Context.IsExcelFileImport)
                            return StepFactory.Create<ParseCellsSettingsStep>();
                        return StepFactory.Create<CellsSelectionStep>();
                    }
                    if (!Context.IsExcelFileImport)
                        return StepFactory.Create<ParseCellsSettingsStep>();
                    return StepFactory.Create<CellSelectionStepViewModel>();
                }
            }
            // Reached when no saved-config step was produced and the manual route did not apply.
            return PerformNewImport(Selector.UseExistingImportConfig);
        }

        private IWizardStep PerformNewImport(bool useExistingConfiguration)
        {
            Log.Debug(string.Format("Loading import data from file: {0}", Context.FileSelection.GetFirstOrSingle()));
            // Multi-file selections are checked for an empty list and mixed formats before
            // importing; a single file skips this check.
            if (!Context.FileSelection.IsSingle)
            {
                var selectionErrors = ValidateFileSelection(Context.FileSelection);
                if (!string.IsNullOrEmpty(selectionErrors))
                {
                    var error = new ErrorDetails(selectionErrors)
                    {
                    };
                    Log.Error(error.Message);
                    return StepFactory.CreateFailure(error);
                }
            }

            // Each fresh import starts from a configuration with a null first argument and default
            // method settings.
            var configuration = new ImportConfiguration(null, ImportMethodSettings.Default);
            var result = _importManager.Import(Context.FileSelection, configuration, Context.Target.DataType, useExistingConfiguration, false);
            // HandleNewlyImportedResult is the continuation passed to ResolveIntegrityStep, with
            // the same result captured in the lambda.
            return ResolveIntegrityStep(result, () => HandleNewlyImportedResult(result));
        }

        private IWizardStep HandleNewlyImportedResult(IImportResult result)
        {
            // The specific result types are tested before Success, so each takes its own route
            // whatever its Success value. An interrupted import yields no next step.
            if (result is InterruptedImportResult)
            {
                return null;
            }
            if (result is AmbiguousImportScriptImportResult ambiguous)
            {
                return StepFactory.Create<AnalysisImportScriptSelectionStep>(s => s.LoadImportScripts(ambiguous.ImportScriptFilePaths));
            }
            if (result is MeasurementsIncompatibleResult incompatible)
            {
                return StepFactory.Create<IncompatibleMeasurementsStepViewModel>(s => s.UpdateNotification(incompatible));
            }
            if (result is CustomImportErrorMessageResult)
            {
                return StepFactory.CreateFailure(new ErrorDetails(result.ErrorMessage));
            }
            // Restricted-import and security blocks share one failure whose dialog hides the
            // online button and the fix prompt.
            if (result is IncompatibleFileForRestrictedImportResult || result is SecurityBlockedImportResult)
            {
                return StepFactory.CreateFailure(CreateNotCompatibleMeasurementFactors(result));
            }
            if (result != null)
            {
                // A failed import falls back to manual setup. Excel files go to cell selection,
                // using CellsSelectionStep for measurements. Other files go to parse settings, but
                // only for non-measurements targets or endpoint-only measurements.
                if (result.Success)
                {
                    return HandleSuccessImportResult(result);
                }

                if (Context.IsTargetMeasurements)
                {
                    if (Context.IsExcelFileImport)
                        return StepFactory.Create<CellsSelectionStep>();
                }
                if (Context.IsExcelFileImport)
                    return StepFactory.Create<CellSelectionStepViewModel>();

                if (!Context.IsTargetMeasurements || Context.Target.Measurements.HasEndpointOnly())
                    return StepFactory.Create<ParseCellsSettingsStep>();
            }

            // Reached for a null result, or for a failed non-Excel measurements import whose
            // target measurements are not endpoint-only.
            return StepFactory.CreateFailure(new ErrorDetails("There were no compatible import methods found."));
        }

        [NotNull]
        private static ErrorDetails CreateNotCompatibleMeasurementFactors([NotNull] IImportResult result)
        {
            return new ErrorDetails(result.ErrorMessage) { HideOnlineButton = true, HideFixPrompt = true };
        }

        private IWizardStep HandleSuccessImportResult(IImportResult result)
        {
            // The successful result is kept in Context for the configuration step that follows.
            Context.Result = result;
            return StepFactory.Create<AutoImportConfigurationStep>();
        }

        [CanBeNull]
        private IWizardStep ImportWithExistingConfig()
        {
            Log.Debug(string.Format("Loading import data from file using existing configuration: {0}", Context.FileSelection.GetFirstOrSingle()));
            // The configuration is loaded before the type checks, so it is loaded even when
            // neither branch applies and null is returned.
            var config = ImportTargetExtensions.LoadImportConfig(Context.Target, Package.Protocol.ImportFilePaths);
            if (Context.Target.DataType == DataType.Measurements)
            {
                return ImportMeasurementsWithExistingConfig(config);
            }

            // Non-measurement list targets reuse a saved config only when the selection was judged
            // a single CSV.
            if (DataTypeHelper.IsList(Context.Target.DataType) && _supportsAutomaticImport)
            {
                return ImportNonMeasurementsWithExistingConfig(config);
            }

            return null;
        }

        private IWizardStep ImportMeasurementsWithExistingConfig([NotNull] Import config)
        {
            var setout = NormeRex.Desktop.DataImport.ImportSetout.Valid(Context.Target, config, false);
            var manager = MeasurementsImporter.PerformImport(setout, Context.FileSelection);
            var result = manager.Result;
            // The integrity check gets the runner's result first. The lambda only decides the step
            // that follows it.
            return ResolveIntegrityStep(result, () =>
            {
                // A failed measurements import yields no step from the continuation, while the
                // list-type path below builds a failure step.
                if (!result.Success)
                    return null;

                SetExistingConfiguration(config, manager);
                return StepFactory.Create<AutoImportConfigurationStep>();
            });
        }

        private IWizardStep ImportNonMeasurementsWithExistingConfig([NotNull] Import config)
        {
            var setout = NormeRex.Desktop.DataImport.ImportSetout.Valid(Context.Target, config, false);
            var manager = NonMeasurementsImporter.PerformImport(setout, Context.FileSelection);
            var result = manager.Result;
            return ResolveIntegrityStep(result, () =>
            {
                if (result.Success)
                {
                    SetExistingConfiguration(config, manager);
                    return StepFactory.Create<AutoImportConfigurationStep>();
                }

                // The result's error message is used as a format string, with the target's display
                // name as argument {0}.
                var error =
                    new ErrorDetails(string.Format(result.ErrorMessage,
                        Context.Target.GetDataImportTargetName()))
                    { HideOnlineButton = true, HideFixPrompt = true };
                return StepFactory.CreateFailure(error);
            });
        }

        private void SetExistingConfiguration([NotNull] Import config, AutomaticImportResult manager)
        {
            // The saved configuration's parse settings, cell range and references go into Context
            // together with the runner's result, so later steps read them from Context.
            Context.ParseSettings = config.ParseSettings;
            Context.CellsRange = config.CellsReference;
            Context.CellsReferences = config.CellsReferences;
            Context.Result = manager.Result;
        }

        [CanBeNull]
        private string ValidateFileSelection([CanBeNull] ImportSource selection)
        {
            try
            {
                var files = selection.EnumerateFiles().ToArray();
                if (!files.Any())
                {
                    return "Files list is empty, please provide valid paths to files.";
                }

                // Extensions are compared exactly, so "a.csv" and "b.CSV" give two distinct values
                // and are rejected. A file with no extension counts as its own format.
                var haveDifferentFormats = files.Select(f => Path.GetExtension(f.Name)).Distinct().Count() > 1;
                if (haveDifferentFormats)
                {
                    return "All files must be of the same format.";
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                // Any exception while enumerating is logged and turned into an error string, so
                // the caller shows a failure step instead of the exception propagating.
                Log.Error("An error occurred while validating files list.", ex);
                return string.Concat("An error occurred while validating files list.", ex.Message);
            }
        }
    }
}
