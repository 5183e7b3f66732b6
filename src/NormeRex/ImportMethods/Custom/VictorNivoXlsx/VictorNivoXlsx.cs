/*
 * Import method that accepts .xlsx or .mad files, checks whether their content can be read, and
 * turns it into imported data. The compatibility check goes through a CompatibilityValidator. Its
 * content step opens a NodeWorkbook and asks an OperationParserFactory, built from the context
 * log, for a parser; a null parser means the file fails. Import repeats that check, then opens a
 * new workbook and parser, parses, and merges the default file metadata with the parser's metadata
 * into the result. An Aspose CellsException raised during import becomes an error result instead
 * of an exception.
 */
using Aspose.Cells;
using NormeRex.Data.Import;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns.ImportMethod;
using System;
using System.Linq;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    public class VictorNivoXlsx : MarshalByRefObject, IImportMethodCustom
    {
        private static readonly string[] CompatibleExtensions = { ".xlsx", ".mad" };

        /// <summary>
        /// The static constructor runs before the first instance or static member is used, so the
        /// Aspose Cells licence is set before any workbook is opened.
        /// </summary>
        static VictorNivoXlsx() => Data.Cells.AsposeLicence.SetCellsLicense();

        public string Name { get; } = nameof(VictorNivoXlsx);

        public bool CheckCompatibility(IImportFile file, IImportContext context)
        {
            try
            {
                return CheckCompatibilityUnsafe(file, context);
            }
            catch (MeasurementsIncompatibleException)
            {
                // Incompatible measurements reach the caller, while every other failure only means
                // the file is reported as incompatible.
                throw;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool CheckCompatibilityUnsafe(IImportFile file, IImportContext context)
            => GetValidator().Validate(file, context);

        private CompatibilityValidator GetValidator()
            => new CompatibilityValidator(this.Name, this.ValidateContent, null, CompatibleExtensions);

        private ContentValidationResult ValidateContent(IImportFile file, IImportContext context)
        {
            using (var workbook = new NodeWorkbook(file))
            {
                var parser = CreateParserFactory(context).Create(workbook);
                return parser == null
                    ? ContentValidationResult.Failed()
                    : ContentValidationResult.Success(parser.Measurements);
            }
        }

        public ICustomImportResult Import(IImportFile file, IImportContext context)
        {
            try
            {
                if (!this.CheckCompatibilityUnsafe(file, context))
                {
                    return new CustomImportResult($"The specified path {file.Path} is not valid.");
                }

                var workbook = new NodeWorkbook(file);
                try
                {
                    var parser = CreateParserFactory(context).Create(workbook);
                    var result = parser.Parse();
                    var metadata = ImportExtensions.GetDefaultMetaData(file).Concat(parser.GetMetaData()).ToArray();
                    // Default file metadata comes first in the concatenation, so this error
                    // appears only when both sources yield nothing.
                    if (!metadata.Any())
                    {
                        return new CustomImportResult("Input file is not compatible with this import method.");
                    }

                    return new CustomImportResult(metaData: metadata,
                        rawData: null,
                        importedData: result.Data,
                        containerIDs: result.ContainerIds,
                        measurements: parser.Measurements,
                        importedMethodDescription: this.Name);
                }
                finally
                {
                    // The workbook is disposed on every path, including when parsing throws.
                    workbook?.Dispose();
                }
            }
            catch (CellsException)
            {
                return new CustomImportResult($"This file's format is not supported or file is corrupted.");
            }
        }

        private static OperationParserFactory CreateParserFactory(IImportContext context)
            => new OperationParserFactory(context.Log);
    }
}
