/*
 * Turns the import result held in the shared wizard context into a preview object whose form
 * depends on the target's data type. It then lets the user either apply the import with Finish or
 * go on with Next to set up automatic import. The constructor resolves the configurable plug-in
 * and creates the auto-import view model only for a single file in a package opened as a protocol.
 * It then builds the preview and sets the buttons, and every configuration change re-evaluates
 * Next and Finish. Finish saves the result, metadata and import configuration, then closes the
 * wizard, sending any exception to a failure step. Next either opens the future-import step or
 * runs a progress step that validates the plug-in before folder polling.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using NormeRex.Common.Desktop;
using NormeRex.Data;
using NormeRex.Data.Assays;
using NormeRex.Data.Helpers;
using NormeRex.Data.Import;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Series;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.Desktop.Analysis.ViewModels;
using NormeRex.Desktop.DataImport;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.Macro;
using NormeRex.Macro.Desktop;
using NormeRex.PlugIns;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.External;
using NormeRex.PlugIns.IO;
using NormeRex.XmlTweaks;
using ImportMethod = NormeRex.Data.Xml.ImportMethod;

namespace ImportWizard
{
    class AutoImportConfigurationStep : ImportIntegrityStepViewModel
    {
        /// <summary>
        /// Resolved once in the constructor and used only when locating the file, to check plug-in
        /// compatibility before folder polling.
        /// </summary>
        private readonly IConfigurableProcess importPlugin;

        private IConfigurableProcess ImportPlugin => this.importPlugin;

        public AutoImportConfigurationViewModel AutoImportConfiguration { get; }

        /// <summary>
        /// Falls back to false when no auto-import view model was created, so Next then stays
        /// disabled and Finish stays enabled.
        /// </summary>
        private bool ShouldConfigureAutoImport => AutoImportConfiguration?.ShouldConfigureAutoImport ?? false;

        /// <summary>
        /// Copied from IsTargetMeasurements at construction; DoMoveNext uses it to pick between
        /// folder polling and the future import step.
        /// </summary>
        private readonly bool hasAvailableHistory;
        private readonly bool isExcel;

        /// <summary>
        /// Shows the imported data; Finish applies it (<see cref="HandlePerformCalculation"/>), Next configures
        /// its automatic import: measurements through folder polling (the plug-in's history), other data through
        /// the future import step.
        /// </summary>
        public AutoImportConfigurationStep(IDependencyContainer container) : base(container)
        {
            this.importPlugin = container.Resolve<IConfigurableProcess>();
            this.isExcel = this.Context.IsExcelFileImport;
            this.hasAvailableHistory = this.Context.IsTargetMeasurements;
            // When this is false, AutoImportConfiguration stays null, and every later read goes
            // through the null-conditional in ShouldConfigureAutoImport.
            if (this.IsAutoImportConfigurationAvailable)
            {
                this.AutoImportConfiguration = new AutoImportConfigurationViewModel(this.Context.IsTargetMeasurements, this.Context.KeepExistingConfiguration);
                this.AutoImportConfiguration.ConfigurationChanged += this.LocalExcelSelectionChanged;
            }
            // The preview can be null when the target's data type or target class matches none of
            // the import shapes.
            this.ImportedData = this.ImportedDataWrapper();

            this.IsBackButtonAvailable = true;
            this.IsNextButtonAvailable = true;
            this.IsFinishButtonAvailable = true;
            this.FinishCommand = new RelayCommand(this.HandlePerformCalculation);
            // Applies the navigation rules to the initial state, before any ConfigurationChanged
            // event, which also covers the case where no view model exists to raise one.
            this.LocalExcelSelectionChanged(this, EventArgs.Empty);
        }

        private object importedData;
        public object ImportedData
        {
            get => importedData;
            set
            {
                importedData = value;
                RaisePropertyChanged();
            }
        }

        private bool performCalculation;
        /// <summary>
        /// Copied into the context on Next and passed in the closing event arguments on Finish.
        /// </summary>
        public bool PerformCalculation
        {
            get => this.performCalculation;
            set
            {
                this.performCalculation = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Read in the constructor; the getter re-reads the context and package on each access.
        /// </summary>
        public bool IsAutoImportConfigurationAvailable => this.Context.FileSelection.IsSingle && this.Package.IsOpenedAsProtocol;

        /// <summary>
        /// Excel imports can finish only when auto-import is not requested, which forces the user
        /// through Next. For example, Excel with auto-import on gives CanComplete false and
        /// CanMoveNext true. Other formats can always finish.
        /// </summary>
        private void LocalExcelSelectionChanged(object sender, EventArgs e)
        {
            this.UpdateCanMoveNext();
            if (this.isExcel)
            {
                this.CanComplete = !ShouldConfigureAutoImport;
            }
            else
            {
                this.CanComplete = true;
            }
        }

        /// <summary>
        /// The guarded FieldData cases come before the plain list cases and are tested first, so a
        /// list target of known type FieldData always goes to the field matrix preview. Lists of
        /// any other target class, and data types not listed, end up returning null.
        /// </summary>
        private object ImportedDataWrapper()
        {
            DataType processType = this.Context.Target.DataType;
            SupportedMeasurements measurements = this.Context.Target.Measurements;

            switch (processType)
            {
                case DataType.Measurements:
                    return this.DoDataContainerImport(measurements);
                case DataType.ListNumeric when this.Context.Target.KnownType == ImportTargetKnownType.FieldData:
                case DataType.ListText when this.Context.Target.KnownType == ImportTargetKnownType.FieldData:
                    return this.DoFieldMatrixImport();
                case DataType.ListNumeric:
                case DataType.ListText:
                    if (this.Context.Target is TransformParameterSection paramTableTarget)
                    {
                        return this.DoParamTableImport(paramTableTarget);
                    }
                    else if (this.Context.Target is ContainerIdsImportTarget containerIdsTarget)
                    {
                        return this.DoDataContainerImport(containerIdsTarget, measurements);
                    }
                    else if (this.Context.Target is IndexedImportTarget tsebsgTarget)
                    {
                        return this.DoTransformSettingsExpressionBySampleGroup(tsebsgTarget);
                    }
                    break;
                case DataType.SingleNumeric:
                    return this.DoDefinedStringImport();
            }

            return null;
        }

        private object DoDataContainerImport(SupportedMeasurements fields)
        {
            // The measurements source tab and its path are offered only when the import method is
            // not Default and exactly one file is selected; otherwise the source is an empty
            // string.
            bool allowSource = this.Context.Result.ImportedMethod != ImportMethod.Default && this.Context.FileSelection.IsSingle;
            string source = allowSource ? this.Context.FileSelection.GetFirstOrSingle().Path : string.Empty;
            NormeRex.PlugIns.ImportMethod.MetaData[] metaData = this.Context.Result.MetaData;
            // Field data is attached only if the measurements define at least one field matrix.
            // FieldDataExcluded is true only when field data was imported but no matrix exists to
            // receive it, so the two never both report data. Multiple-container mode starts at two
            // imported data entries.
            var data = new ImportSettings
            {
                Data = this.Context.Result.ImportedData,
                Measurements = fields,
                IsInMultipleContainerMode = this.Context.Result.ImportedData.Count > 1,
                LayoutData = this.DataHub.Layout.CurrentBaseLayout,
                Meta = metaData.ToList(),
                DefaultSelectedTabIndex = 1,
                IsSourceTabAllowed = allowSource,
                MeasurementsSource = source,
                ContainerIDs = this.Context.Result.ContainerIDs,
                FieldData = fields.FieldMatrices?.Any() == true ? this.Context.Result.ImportedFieldData : null,
                FieldDataExcluded = this.Context.Result.ImportedFieldData != null && fields.FieldMatrices?.Any() != true,
                IsFieldDataReadOnly = !this.EnhancedSecurity.CanPerformOperation(Operations.EditFieldData)
            };

            return data;
        }

        private object DoFieldMatrixImport()
        {
            string[] resultData = this.Context.Result.ListData;
            var fieldMatrixTarget = this.Context.Target as FieldMatrixImportTarget;

            // A FieldData list target that is not a FieldMatrixImportTarget yields no preview.
            if (fieldMatrixTarget == null)
            {
                return null;
            }

            // The target's field matrix supplies the default value, and the layout supplies the
            // total position count across all containers; NumRows then follows the length of the
            // returned array.
            string[] data = resultData.ToArray().ExecuteSmartDataResize(fieldMatrixTarget.Measurements.FieldMatrices[fieldMatrixTarget.Index].GetFieldDataDefaultValue(), this.DataHub.Layout.GetTotalPositionsForFirstMatrixInAllContainers());
            var target = new SeriesSettings
            {
                Details = new ParamTableDetails
                {
                    DataTitle = fieldMatrixTarget.ImportTargetName,
                    NameTitle = "Sample"
                },
                RightColumnData = data,
                RightColumnType = RightColumnType.String,
                EnableRepeat = false,
                LeftColumnType = LeftColumnType.Sequence,
                LeftColumnData = string.Empty,
                NumRows = data.Length,
                LeftColumnContainsIcons = false,
            };
            return target;
        }

        /// <summary>
        /// Value is null when the imported list is empty, because FirstOrDefault is used.
        /// </summary>
        private TitledValue DoDefinedStringImport()
        {
            return new TitledValue { Title = this.Context.Target.ImportTargetName, Value = this.Context.Result.ListData.FirstOrDefault() };
        }

        private object DoParamTableImport(TransformParameterSection target)
        {
            ParamTableDetails details = target.Details;
            TableDataRecord record = this.DataHub.GetTransformParameterDataByHeader(details);
            // Sized to the row count of the transform parameter record that matches the target's
            // details.
            string[] data = details.ExecuteSmartDataResize(this.Context.Result.ListData.ToArray(), record.NumRows);

            string[] leftColumnDataArray = CsvFormatter.UnescapeAndReadCsvToStrings(record.LayoutAssociatedName);
            var target1 = new SeriesSettings{ Details = details };

            target1.RightColumnType = details.GetRightColumnType();
            target1.RightColumnData = data;
            target1.EnableRepeat = details.GetEnableRepeat();
            target1.LeftColumnData = record.LayoutAssociatedName;
            // A layout name that parses to a single CSV entry is shown as a sequence, and several
            // entries are shown as explicit values.
            target1.LeftColumnType = leftColumnDataArray.Length == 1 ? LeftColumnType.Sequence : LeftColumnType.Values;
            target1.LeftColumnContainsIcons = true;
            target1.NumRows = data.Length;
            target1.SampleTypeColor = record.LayoutAssociatedColor;
            target1.SeriesOptions = details.GetSeriesOptions();

            return target1;
        }

        private object DoDataContainerImport(ContainerIdsImportTarget target, SupportedMeasurements measurements)
        {
            // The default value is the target's base with a "{0}" placeholder appended, and the
            // row count is the number of containers in the active collection.
            string[] data = this.Context.Result.ListData.ToArray().ExecuteSmartDataResize(target.DefaultValueBase + "{0}", this.DataHub.Layout.ActiveContainerCollection.NumContainers);
            var target1 = new SeriesSettings
            {
                Details = new ParamTableDetails
                {
                    DataTitle = "ID",
                    NameTitle = ContainerNamingHelper.GetColumnHeader(measurements.UsePlexContainers)
                },
                RightColumnData = data,
                RightColumnType = RightColumnType.String,
                EnableRepeat = false,
                LeftColumnType = LeftColumnType.Sequence,
                LeftColumnData = string.Empty,
                NumRows = data.Length,
                LeftColumnContainsIcons = false,
            };
            return target1;
        }

        private object DoTransformSettingsExpressionBySampleGroup(IndexedImportTarget target)
        {
            // The index counts only ExpressionBySampleGroup transforms, and the sample group names
            // and colours from the serializer fill the left column.
            MatrixTransformAnalysisTransformsTransformSettingsExpressionBySampleGroup mtadata = this.GetTransformSettingsExpressionBySampleGroup(target.Index);
            EBSGSerializer config = CreateEBSGSerializer(mtadata.Types);
            // Rows are sized to the number of sample groups, with "x" passed as the default value.
            string[] data = this.Context.Result.ListData.ToArray().ExecuteSmartDataResize("x", config.SampleNames.Count);

            var target1 = new SeriesSettings
            {
                Details = new ParamTableDetails
                {
                    DataTitle = "Expressions",
                    NameTitle = "Sample Group"
                },
                NumRows = data.Length,
                RightColumnData = data,
                RightColumnType = RightColumnType.String,
                EnableRepeat = false,
                LeftColumnType = LeftColumnType.Values,
                LeftColumnData = CsvFormatter.ConvertToCsv(config.SampleNames),
                SampleTypeColor = CsvFormatter.ConvertToCsv(config.SampleColors),
                LeftColumnContainsIcons = true
            };
            return target1;
        }

        private MatrixTransformAnalysisTransformsTransformSettingsExpressionBySampleGroup GetTransformSettingsExpressionBySampleGroup(int index)
        {
            Transform[] sourceArray = this.DataHub.GetMTAConfig().Transforms.Transform;

            // Other transform classes are skipped before indexing, so for transforms [A, EBSG, B,
            // EBSG], index 1 selects the fourth entry. The result is null if there are too few
            // matches or the settings are of another type.
            return sourceArray.Where(t => t.ClassName == ClassName.ExpressionBySampleGroup)
                .ElementAtOrDefault(index)?.Settings.Item as MatrixTransformAnalysisTransformsTransformSettingsExpressionBySampleGroup;
        }

        private EBSGSerializer CreateEBSGSerializer(string types)
        {
            return new EBSGSerializer(this.DataHub.Layout.CurrentLayout, this.DataHub.Layout.ContainerCount, types);
        }

        /// <summary>
        /// Next is enabled only while automatic import is requested.
        /// </summary>
        protected override bool CanMoveNext() => this.ShouldConfigureAutoImport;

        protected override void DoMoveNext()
        {
            // Copied before the early return so the context receives the flag even when no
            // navigation follows.
            this.Context.PerformCalculation = this.PerformCalculation;

            if (!this.ShouldConfigureAutoImport)
            {
                return;
            }

            // Non-measurement targets go to the future import step. Measurement targets go to a
            // progress step that decides the next step only once LocateFile runs.
            IWizardStep nextStep = !this.hasAvailableHistory
                ? this.Container.Resolve<FutureImportStep>()
                : this.CreateStepToLocateFile();
            this.RaiseNavigatingTo(nextStep);
        }

        private IWizardStep CreateStepToLocateFile() => this.StepFactory.CreateProgress(this.LocateFile);

        private IWizardStep LocateFile()
        {
            // An invalid response sends the wizard to the integration error step initialised with
            // that response, instead of folder polling.
            Response response = this.ImportPlugin.ValidateCompatibility();

            if (!response.IsValid)
            {
                return this.StepFactory.Create<ExternalIntegrationErrorStepViewModel>(vm => vm.Init(response));
            }

            return this.StepFactory.Create<FolderPollWizardStep>();
        }

        /// <summary>
        /// Saving, the summary and the configuration all run inside the try block. The package is
        /// marked edited and the wizard closes as successful only if none of them throws.
        /// </summary>
        private void HandlePerformCalculation()
        {
            try
            {
                MetaDataData[] metaData = MetaDataArrayHolder.Value;
                // Measurements targets read their signatures from the selected files, replacing the
                // value held in MetaDataArrayHolder.
                if (this.Context.Target.DataType == DataType.Measurements)
                {
                    metaData = SignatureImporter.Import(this.Context.FileSelection);
                }

                ResultSaver.SaveImportResult(this.Context.Target, this.Context.Result, metaData);
                ImportNotifications.HandleImportSummary(this.Context.CreateImportSummary());
                CreateOrEditImportScenario();
            }
            catch (Exception e)
            {
                // Returning here leaves the package unedited and the wizard open on the failure
                // step, which shows the exception message after a fixed prefix.
                this.Log.Error("Import configuration was not applied.", e);
                this.RaiseNavigatingTo(this.StepFactory.CreateFailure(new ErrorDetails("Error occurred during applying imported data.\r\n" + e.Message)));

                return;
            }

            this.DataHub.RaisePackageEdited();
            this.RaiseClosing(new ImportWizardClosingEventArgs(isSuccess: true, performCalculation: this.PerformCalculation));
        }

        private void CreateOrEditImportScenario()
        {
            // The predefined origin and path are reused only when auto-import is requested and
            // both are present; otherwise the configuration is saved with a null origin and an
            // empty path.
            if (ShouldConfigureAutoImport &&
                this.Context.PredefinedImportSettings?.Data?.Origin != null &&
                this.Context.PredefinedImportSettings?.Data.Path != null)
            {
                this.Context.SaveImportConfiguration(
                    this.Context.PredefinedImportSettings.Data.Origin,
                    this.Context.PredefinedImportSettings.Data.Path);
            }
            else
            {
                this.Context.SaveImportConfiguration(null, string.Empty);
            }
        }
    }
}
