/*
 * Opens an import file as a sheet with comma delimiters and '.' decimals, and gives its first
 * worksheet to the properties, schema and data parsers. Properties are read first because schema
 * and data both take them as input. Each call builds a fresh parser over the same worksheet, and
 * disposing releases the workbook.
 */
using System;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Cells;
using NormeRex.PlugIns.ImportMethod;
using Aspose.Cells;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Custom.SELVOVAN
{
    internal class MeasurementsParser : IDisposable
    {
        private IImportFile File { get; }

        private IImportContext Context { get; }

        private Workbook Workbook { get; }

        /// <summary>
        /// Null when the workbook has no sheets, in which case each parser constructor throws
        /// ArgumentNullException.
        /// </summary>
        private Worksheet Worksheet => Workbook.Worksheets.FirstOrDefault();

        public MeasurementsParser(IImportFile file, IImportContext context)
        {
            File = file ?? throw new ArgumentNullException(nameof(file));
            Context = context ?? throw new ArgumentNullException(nameof(context));
            var converter = new ParseCellsConverter();
            // The whole file is converted here, so read and format errors come up when this object
            // is created.
            Workbook = new Workbook(converter.Convert(File.OpenRead(), GetSettings()));
        }

        private ImportParseSettings GetSettings()
            => new ImportParseSettings()
            {
                Delimiters = ",",
                DecimalSeparatorSymbol = "."
            };

        public MeasurementsProperties GetFileProperties()
            => new PropertiesParser(Worksheet).Parse();

        public SupportedMeasurements GetSchema(MeasurementsProperties properties)
            => new MeasurementsSchemaParser(Worksheet).GetSchema(properties);

        public Containers<double> GetData(MeasurementsProperties properties)
            => new DataParser(Worksheet).Parse(properties);

        public void Dispose()
        {
            Workbook.Dispose();
        }
    }
}
