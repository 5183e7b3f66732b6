/*
 * Exposes the CSV import method in two steps. A compatibility check reads the header counts and
 * builds a schema, and an import does the same and also parses the data. Both open a
 * MeasurementsParser over the file and dispose it at the end of the using block, reading
 * properties before schema and data.
 */
using System;
using System.IO;
using NormeRex.Data;
using NormeRex.Data.Cells;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Custom.SELVOVAN
{
    public class SELVOVAN : IImportMethodCustom
    {
        private const string FileExtension = ".csv";

        public string Name => "SELVOVAN";

        public bool CheckCompatibility(IImportFile file, IImportContext context)
        {
            try
            {
                return GetValidator().Validate(file, context);
            }
            catch (NormeRex.Data.Import.MeasurementsIncompatibleException)
            {
                // Rethrown so the caller sees the incompatibility itself rather than a plain
                // false.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is logged as a warning and the method returns false; a null
                // context skips the log.
                context?.Log.Warn($"{Name} import method was unable to read file: {file.Path}.", ex);
            }

            return false;
        }

        private CompatibilityValidator GetValidator()
            => new CompatibilityValidator(
                Name,
                ValidateContent,
                requiredMultiplex: null,
                supportedExtensions: FileExtension);

        private ContentValidationResult ValidateContent(IImportFile file, IImportContext context)
        {
            using (var parser = new MeasurementsParser(file, context))
            {
                var properties = parser.GetFileProperties();
                return properties.IsValid
                    ? ContentValidationResult.Success(parser.GetSchema(properties))
                    : ContentValidationResult.Failed();
            }
        }

        public ICustomImportResult Import(IImportFile file, IImportContext context)
        {
            using (var parser = new MeasurementsParser(file, context))
            {
                var properties = parser.GetFileProperties();
                if (!properties.IsValid)
                {
                    // An invalid header gives a result with a message instead of an exception, and
                    // GetSchema and GetData are not reached.
                    return new CustomImportResult($"The file is not compatible with the {Name} import method.");
                }

                var schema = parser.GetSchema(properties);
                // A structure error from DataParser comes as InvalidOperationException; it is not
                // caught here and leaves the method after the parser is disposed.
                var data = parser.GetData(properties);
                return new CustomImportResult(new MetaData[0], file.GetRaw(), data, null, schema, Name);
            }
        }
    }
}
