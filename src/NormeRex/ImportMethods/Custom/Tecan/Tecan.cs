/*
 * Import plug-in entry point for Tecan .xlsx exports. The static constructor sets the spreadsheet
 * library licence before any instance does work. Compatibility is checked through a
 * CompatibilityValidator that performs a full measurement read. An incompatible-measurements
 * exception propagates, while any other failure simply means not compatible. Import repeats that
 * check, then opens a fresh Importer to read measurements, data and metadata, disposing it
 * afterwards.
 */
using System;
using NormeRex.Data.Cells;
using NormeRex.Data.Import;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    public class Tecan : MarshalByRefObject, IImportMethodCustom
    {
        static Tecan()
        {
            AsposeLicence.SetCellsLicense();
        }

        public string Name => "Tecan";

        public bool CheckCompatibility(IImportFile file, IImportContext context)
        {
            try
            {
                return GetValidator().Validate(file, context);
            }
            catch (MeasurementsIncompatibleException)
            {
                throw;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private CompatibilityValidator GetValidator()
        {
            return new CompatibilityValidator(Name, ValidateMeasurementsFile, false, ".xlsx");
        }

        private ContentValidationResult ValidateMeasurementsFile(IImportFile file, IImportContext context)
        {
            using (var importer = new Importer(file))
            {
                return importer.IsCompatible() ? ContentValidationResult.Success(importer.GetMeasurements()) : ContentValidationResult.Failed();
            }
        }

        public ICustomImportResult Import(IImportFile file, IImportContext context)
        {
            if (!CheckCompatibility(file, context))
                return new CustomImportResult("Not compatible.");

            return ImportPrivate(file, context);
        }

        private CustomImportResult ImportPrivate(IImportFile file, IImportContext context)
        {
            using (var importer = new Importer(file))
            {
                // Measurements are read first because ImportData takes them as its input.
                var measurements = importer.GetMeasurements();
                var containers = importer.ImportData(measurements);
                return new CustomImportResult(importer.ImportMetadata(), null, containers, null, measurements, Name);
            }
        }
    }
}
