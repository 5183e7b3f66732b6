/*
 * Implements a CSV import method with two entry points: a compatibility check and a full import.
 * Each builds a fresh ModelBuilder from the configured extra headers, feeds it the first line as
 * the header and then data rows, and hands the resulting models to a Parser. The compatibility
 * check reads only the header and the first data row. The import reads rows until one comes back
 * empty. Import runs the compatibility check itself before opening the file again to read it, and
 * then merges the parsed metadata, containers and measurements into one result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Builders;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Parsers;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.ParserModels;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.SupportedHeaders;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Utility;
using NormeRex.PlugIns.ImportMethod;
using ModelBuilder = NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Builders.ModelBuilder;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex
{
    public class IntelliflexImportMethod
    {
        public string Name { get; }

        /// <summary>
        /// Extra header definitions, passed to every ModelBuilder this instance creates.
        /// </summary>
        private IEnumerable<ISupportedHeader> AdditionalSupportedHeaders { get; }

        public IntelliflexImportMethod(string name, IEnumerable<ISupportedHeader> additionalSupportedHeaders)
        {
            Name = name;
            AdditionalSupportedHeaders = additionalSupportedHeaders;
        }

        /// <summary>
        /// Any failure returns false, except the two listed exception types, which are rethrown
        /// unchanged.
        /// </summary>
        public bool CheckCompatibility(IImportFile file, IImportContext context)
        {
            try
            {
                return CheckCompatibilityUnsafe(file, context);
            }
            catch (Exception ex) when (ex is CustomImportMessageException || 
                                       ex is MeasurementsIncompatibleException)
            {
                throw;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Only NotSupportedException is turned into a failed result carrying its message. Other
        /// exceptions propagate, including CustomImportMessageException from the parsers.
        /// </summary>
        public ICustomImportResult Import(IImportFile file, IImportContext context)
        {
            try
            {
                return ImportUnsafe(file, context);
            }
            catch (NotSupportedException ex)
            {
                return new CustomImportResult(ex.Message);
            }
        }

        private bool CheckCompatibilityUnsafe(IImportFile file, IImportContext context)
        {
            // Validate is passed in as a delegate. The validator gets requiredMultiplex set to
            // true and .csv as its only supported extension.
            var compatibilityValidator = new CompatibilityValidator(Name,
                                                                    Validate,
                                                                    requiredMultiplex: true,
                                                                    supportedExtensions: new[] { Utility.Constants.FileExtension });

            return compatibilityValidator.Validate(file, context);
        }

        private ContentValidationResult Validate(IImportFile file, IImportContext context)
        {
            ModelBuilder modelBuilder = GetModelBuilder();

            using (CSVFileReader fileReader = new CSVFileReader(file.OpenRead()))
            {
                // If ReadHeader does not recognise the first line, the file fails before any data
                // row is read.
                bool headerExists = modelBuilder.ReadHeader(fileReader.ReadLine());

                if (!headerExists)
                {
                    return ContentValidationResult.Failed();
                }

                // Only one data row is read, so the supported measurements come from the header
                // plus that first row.
                modelBuilder.ReadRow(fileReader.ReadLine());

                return ContentValidationResult.Success(GetSupportedMeasurements(modelBuilder));
            }
        }

        private CustomImportResult ImportUnsafe(IImportFile file, IImportContext context)
        {
            // Rechecks compatibility, so a file that fails validation yields a failure result
            // instead of a parse attempt.
            if (!CheckCompatibility(file, context))
            {
                return new CustomImportResult("The specified file is not valid.");
            }

            IReadOnlyList<IDataModel> dataModels;
            // The reader is disposed before parsing, because BuildModels has already returned the
            // models built from every row.
            using (CSVFileReader csvFileReader = new CSVFileReader(file.OpenRead()))
            {
                dataModels = BuildModels(csvFileReader);
            }
            ParserResult parserResult = ParseModels(dataModels);

            // The file's default metadata comes first, then the parsed metadata. Distinct drops
            // duplicates as MetaData's equality defines them.
            return new CustomImportResult(file.GetDefaultMetaData()
                                                        .Concat(parserResult.MetaData)
                                                        .Distinct()
                                                        .ToArray(),
                                          file.GetRaw(),
                                          parserResult.Containers,
                                          parserResult.ContainerIds,
                                          parserResult.SupportedMeasurements,
                                          Name,
                                          parserResult.FieldContainers);
        }

        private SupportedMeasurements GetSupportedMeasurements(ModelBuilder modelBuilder)
        {
            IReadOnlyList<IDataModel> dataModels = modelBuilder.GetModels();

            // Uses the same Parser type as the import path, but asks it only for the supported
            // measurements.
            return new Parser().GetSupportedMeasurements(dataModels);
        }

        private ParserResult ParseModels(IReadOnlyList<IDataModel> dataModels)
        {
            var parser = new Parser();

            return parser.Parse(dataModels);
        }

        private IReadOnlyList<IDataModel> BuildModels(CSVFileReader fileReader)
        {
            ModelBuilder modelBuilder = GetModelBuilder();
            modelBuilder.ReadHeader(fileReader.ReadLine());

            ReadData(fileReader, modelBuilder);

            return modelBuilder.GetModels();
        }

        private ModelBuilder GetModelBuilder() => new ModelBuilder(AdditionalSupportedHeaders);

        private void ReadData(CSVFileReader csvFileReader, ModelBuilder modelBuilder)
        {
            string[] rowTokens;
            // Reads until ReadLine yields an empty token array, passing each earlier row to the
            // builder in file order.
            while ((rowTokens = csvFileReader.ReadLine()).Any())
            {
                modelBuilder.ReadRow(rowTokens);
            }
        }
    }
}
