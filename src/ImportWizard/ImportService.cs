/*
 * Runs a measurement import for the files selected in a wizard step and copies the outcome back
 * into that step. Import() picks a fallback method from the step's flags and builds matching
 * settings. It then calls the overload taking an ImportConfiguration, which logs the selected
 * files, calls the import manager and passes the result through CheckData. Only a result that
 * succeeded and carries matrices and imported data reaches DataImportacceptedSuccessfully. That
 * method writes measurements, dimensions, containers, metadata and the import config into the
 * shared step. A failed result comes back unchanged; an incomplete one is replaced by a new error
 * result.
 */
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using System;
using System.Linq;

namespace ImportWizard
{
    class ImportService
    {
        private readonly IImportManager importManager;
        private readonly ISignatureImporter signatureImporter;
        private readonly ProtocolWizardStep context;
        private readonly ILog log;
        public ImportService(IImportManager importManager, ISignatureImporter signatureImporter, ProtocolWizardStep context, ILog log)
        {
            this.importManager = importManager ?? throw new ArgumentNullException(nameof(importManager));
            this.signatureImporter = signatureImporter ?? throw new ArgumentNullException(nameof(signatureImporter));
            this.context = context ?? throw new ArgumentNullException(nameof(context));
            this.log = log ?? throw new ArgumentNullException(nameof(log));
        }

        private IImportManager ImportManager => importManager;
        private ISignatureImporter SignatureImporter => signatureImporter;
        private ProtocolWizardStep Context => context;
        private ILog Log => log;

        public IImportResult Import()
        {
            // Null means no explicit method, which GetImportMethodSettings maps to the default
            // settings.
            ImportMethod? importMethod = GetImportMethod();

            var importSettings = GetImportMethodSettings(importMethod);

            var settings = new ImportConfiguration(importMethod, importSettings);

            return Import(settings);
        }

        public IImportResult Import(ImportConfiguration settings)
        {
            LogConfiguration();

            var result = ImportManager.Import(Context.FileSelection, settings, DataType.Measurements);

            return CheckData(result);
        }

        private IImportResult CheckData(IImportResult result)
        {
            // A failed result is passed back as is, so its own error reaches the caller; only a
            // null or successful result goes on to the completeness checks.
            if (result != null && !result.Success)
                return result;

            // A success that lacks matrices or imported data becomes an error, because
            // DataImportacceptedSuccessfully dereferences both.
            if (result == null || result.Measurements?.Matrices == null || result.ImportedData == null)
                return ImportResult.CreateError("The imported data was incomplete or not recognized.");

            DataImportacceptedSuccessfully(result);
            return result;
        }

        private ImportMethod? GetImportMethod()
        {
            ImportMethod? importMethod;

            // Only fallback imports choose a method: Excel files read fixed cells and other files
            // parse cells. For example, IsFallbackImport true and IsExcelFileImport false gives
            // ParseCells.
            if (Context.IsFallbackImport)
                importMethod = Context.IsExcelFileImport ? ImportMethod.Cells : ImportMethod.ParseCells;
            else
                importMethod = null;

            return importMethod;
        }

        private ImportMethodSettings GetImportMethodSettings(ImportMethod? importMethod)
        {
            ImportMethodSettings importSettings;
            switch (importMethod)
            {
                case ImportMethod.Cells:
                    importSettings = ImportMethodSettings.Cells(Context.CellsReferences, Context.CellsMetaSettings);
                    break;
                case ImportMethod.ParseCells:
                    importSettings = ImportMethodSettings.ParseCells(Context.ParseSettings, Context.CellsReferences, Context.CellsMetaSettings);
                    break;
                // Covers null and any other method value.
                default:
                    importSettings = ImportMethodSettings.Default;
                    break;
            }

            return importSettings;
        }

        private void LogConfiguration()
        {
            if (Context.FileSelection.IsSingle)
            {
                Log.Debug("Loading import data from file: " + Context.FileSelection.GetFirstOrSingle(), ExceptionHolder.Exception);
            }
            else
            {
                // Several files are joined one per line into a single debug message.
                var files = Context.FileSelection.EnumerateFiles().ToList();
                Log.Debug("Loading import data from the following files: " + String.Join("\n", files), ExceptionHolder.Exception);
            }
        }

        private void DataImportacceptedSuccessfully(IImportResult result)
        {
            // Signature metadata is read from the same file selection before any builder field is
            // changed.
            Context.CertificationMetaData = SignatureImporter.Import(Context.FileSelection);

            // Each imported matrix is wrapped in a new MatrixWithDetectionTechnology with only
            // Matrix set.
            Context.Builder.Measurements = result.Measurements.Matrices.Select(m => new MatrixWithDetectionTechnology { Matrix = m }).ToArray();
            Context.Builder.FieldDataMatrices = result.Measurements.FieldMatrices;
            Context.ImportMethodUsed = result.ImportedMethod;
            Context.Width = result.Measurements.Width;
            Context.Builder.IsRack = result.Measurements.IsRack;
            Context.Height = result.Measurements.Height;

            Context.Builder.Containers = result.ImportedData;
            Context.Builder.ContainerIDs = result.ContainerIDs;
            Context.Builder.FieldContainers = result.ImportedFieldData;
            // Missing metadata becomes an empty array, so the step never holds null here.
            Context.BaseMetaData = result.MetaData?.ToArray() ?? Array.Empty<MetaData>();

            // Records which method and script produced the data, together with the cell and parse
            // settings used to request it.
            Context.ImportConfig = new NormeRex.Data.Xml.Import
            {
                Description = result.ImportedMethodDescription,
                Method = result.ImportedMethod,
                Implementation = result.ImportedMethodImplementation,
                ScriptFilePath = result.ScriptFilePath,
                CellsReferences = Context.CellsReferences,
                ParseSettings = Context.ParseSettings
            };

            // CellsMeta is set only when there is at least one entry; a null or empty setting
            // leaves it unassigned.
            if (Context.CellsMetaSettings?.Count() > 0)
                Context.ImportConfig.CellsMeta = Context.CellsMetaSettings;
        }
    }
}
