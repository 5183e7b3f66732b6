/*
 * Plug-in entry point that decides whether a .csv file fits this format and, if so, imports its
 * median values per analyte. CheckCompatibility runs a CompatibilityValidator that is given
 * TryParse, which stores its outcome in _parseResult; Import fills the same field, then passes it
 * to FileIntegrityValidator for the checksum and to ContainersBuilder for the data. A checksum
 * mismatch does not stop the import: the integrity result is attached to the returned result
 * instead. The number culture for parsing comes from this method's entry in machine settings.
 */
using NormeRex.Data.Import;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns.ImportMethod;
using System;
using System.Linq;

namespace NormeRex.ImportMethods.Custom.Dalsalixxponent
{
    public class Dalsalixxponent : MarshalByRefObject, IImportMethodCustom
    {
        private const string FileExtension = ".csv";
        private const string ParserFailedMessage = "Input file is not compatible with this import method";

        private Parser FileParser { get; } = new Parser();
        public string Name => "Dalsalixxponent";

        /// <summary>
        /// Shared between calls on one instance; Validate and the container build in Import read
        /// it, so a successful parse must set it first.
        /// </summary>
        private ParseResult _parseResult;

        public bool CheckCompatibility(IImportFile file, IImportContext context)
        {
            try
            {
                return GetValidator().Validate(file, context);
            }
            catch (MeasurementsIncompatibleException)
            {
                // Incompatible measurements are passed up to the caller; any other exception
                // reaching here is logged as a warning and reported as not compatible.
                throw;
            }
            catch (Exception e)
            {
                context.Log.Warn(Name + " import method was unable to read file: " + file.Path + ".", e);
                return false;
            }
        }
        private CompatibilityValidator GetValidator()
        {
            return new CompatibilityValidator(Name, TryParse, true, new[] { FileExtension });
        }
        private ContentValidationResult TryParse(IImportFile file, IImportContext importContext)
        {
            return FileParser.TryParse(file, GetParseCulture(importContext), out _parseResult);
        }
        public ICustomImportResult Import(IImportFile file, IImportContext context)
        {
            if (!TryGetRawDataModel(file, context, out _parseResult)) { return new CustomImportResult(ParserFailedMessage); }

			IFileIntegrityValidationResult fileValidationResult = Validate(file);
			Containers<double> containers = new ContainersBuilder(_parseResult.SupportedPlateDimensions, _parseResult.AnalyteNames).Build(_parseResult.MedianMatrix);
            CustomImportResult customImportResult = new CustomImportResult(file.GetDefaultMetaData().ToArray(), file.GetRaw(), containers, _parseResult.AnalyteNames, _parseResult.SupportedMeasurements, "Parse CSV file and import data", null);
            customImportResult.IntegrityValidationResult = new IntegrityValidationResult(new[] { fileValidationResult });
            return customImportResult;
        }
        private IFileIntegrityValidationResult Validate(IImportFile file)
        {
            FileIntegrityValidator validator = new FileIntegrityValidator(_parseResult, file);
            return validator.Validate();
        }
        private bool TryGetRawDataModel(IImportFile file, IImportContext context, out ParseResult parseResult)
        {
            parseResult = null;
            return _parseResult != null || FileParser.TryParse(file, GetParseCulture(context), out parseResult).IsSuccess;
        }
        private global::System.Globalization.CultureInfo GetParseCulture(IImportContext context)
        {
            // May return null when no separator is configured, which makes Parser fall back to
            // current-culture parsing.
            return LocaleSource.Create(context.Storage.Machine.MAD.ImportMethods[Name]);
        }
    }
}
