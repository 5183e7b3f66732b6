/*
 * Connects the Wizard2 XML format to the host's import pipeline. For compatibility checks, it
 * deserializes the file and validates its content. That requires a uniform rack size, at least one
 * isotope and at least one measurement, and rejects multiplex contexts with a user-facing
 * exception. Import deserializes the file again and passes it to the configured ImporterBase. The
 * resulting metadata, containers and supported measurements are then packed into a
 * CustomImportResult. The two entry points fail differently: CheckCompatibility logs and returns
 * false for unexpected errors but lets two message exceptions through. Import turns any exception
 * into the generic unsupported-format result.
 */
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Pmc;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;
using NormeRex.PlugIns.ImportMethod;
using System;
using System.IO;
using System.Linq;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml
{
    public class Wizard2XmlImportMethod
    {
        private string Name { get; }
        private string ImportMethodDescription { get; }
        private ImporterBase Importer { get; }

        private const string FileExtension = ".xml";
        private const string UnsupportedFormatErrorMessage = "This file's format is not supported or file is corrupted.";

        public Wizard2XmlImportMethod(string name, string importMethodDescription, ImporterBase importer)
        {
            Name = name;
            ImportMethodDescription = importMethodDescription;
            Importer = importer;
        }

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
            catch (CustomImportMessageException)
            {
                throw;
            }
            catch (Exception e)
            {
                context.Log.Warn($"{Name} import method was unable to read file: {file.Path}.", e);
                return false;
            }
        }

        public CustomImportResult Import(IImportFile file, IImportContext importContext)
        {
            try
            {
                return ImportUnsafe(file, importContext);
            }
            catch (Exception)
            {
                return new CustomImportResult(UnsupportedFormatErrorMessage);
            }
        }

        private CustomImportResult ImportUnsafe(IImportFile file, IImportContext importContext)
        {
            WizardMeasurementData measurementData = ModelSerializer.DeserializeStream<WizardMeasurementData>(file.OpenRead(), true);
            // A null result from deserialization is reported with the same message as a thrown
            // exception.
            if (measurementData == null)
            {
                return new CustomImportResult(UnsupportedFormatErrorMessage);
            }

            var parserResult = Importer.Parse(measurementData, importContext);
            
            // The file's default metadata comes first, followed by the parser's metadata.
            return new CustomImportResult(file.GetDefaultMetaData().Concat(parserResult.MetaData).ToArray(), 
                file.GetRaw(), parserResult.Containers, null, parserResult.SupportedMeasurements, 
                ImportMethodDescription, parserResult.FieldContainers);
        }

        private CompatibilityValidator GetValidator()
            => new CompatibilityValidator(Name, new ContentValidator(ValidateContent), null, FileExtension);

        private ContentValidationResult ValidateContent(IImportFile file, IImportContext context)
        {
            WizardMeasurementData measurementData = ModelSerializer.DeserializeStream<WizardMeasurementData>(file.OpenRead(), true);
            if (measurementData == null) return ContentValidationResult.Failed();
            
            int? rackSize = measurementData.IdentifyRackSize();
            // A null rack size (mixed or no measurements) fails through IsMeasurementsDataValid,
            // which requires HasValue.
            if (rackSize == -1 || !IsMeasurementsDataValid(measurementData, rackSize))
                return ContentValidationResult.Failed();

            // Checked only after the content is known to be valid, so a valid file in a multiplex
            // context throws instead of returning false.
            if (context.IsMultiplex())
            {
                throw new CustomImportMessageException("A multiplex protocol cannot be created for a rack layout.");
            }

            // The success result carries one parsed measurement from the file.
            return ContentValidationResult.Success(Importer.ParseSingleMeasurement(measurementData));
        }

        private static bool IsMeasurementsDataValid(WizardMeasurementData measurementData, int? rackSize)
        {
            // Lifted comparisons make a null list count as failure, the same as an empty one.
            return rackSize.HasValue && measurementData?.IsotopeList?.Length > 0 && measurementData.MeasurementList?.Measurement?.Length > 0;
        }
    }
}
