/*
 * Provides the import method for parse cells files: its nested builder wraps each import file and
 * context in a ParseCellsDataFile, and its number culture is the current culture, with the decimal
 * separator taken from the context's parse cells settings when one is given.
 */
using System.Globalization;
using System.Linq;
using NormeRex.ImportMethods.Raw;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.Data;
using NormeRex.Data.Import;

namespace NormeRex.ImportMethods.Cells
{
    /// <summary>
    /// Imports data from parse cells files.
    /// </summary>
    internal class ParseCellsImporter
        : CellsImporterBase
    {
        private class ParseCellsFileBuilder
            : IRawFileBuilder
        {
            public RawDataFileBase
            Build(IImportFile file, IImportContext context)
            {
                return new ParseCellsDataFile(file, context);
            }
        }

        //--- Constructors ---

        /// <summary>
        /// Initializes a new instance of the <see cref="ParseCellsImporter"/> class.
        /// </summary>
        /// <param name="method">The import method.</param>
        /// <param name="description">The import method description.</param>
        public
        ParseCellsImporter(Data.Xml.ImportMethod method,
                           string description)
            : base(method, description)
        {
        }

        //--- Methods ---

        protected override IRawFileBuilder
        CreateFileBuilder()
        {
            return new ParseCellsFileBuilder();
        }

        protected override CultureInfo
        ResolveCulture(IImportContext context)
        {
            // If Settings or ParseCellsSettings is null, null is passed on and the current
            // culture's separator stays in use.
            return CreateCulture(context.Settings?.ParseCellsSettings?.DecimalSeparatorSymbol);
        }

        private static CultureInfo
        CreateCulture(string decimalSeparatorSymbol)
        {
            // Clone gives a writable copy, so setting the separator cannot fail on a read-only
            // culture and does not change the thread's own culture.
            var culture = (CultureInfo)CultureInfo.CurrentCulture.Clone();

            // A null or empty symbol keeps the current separator; a setting of "," makes "3,5"
            // read as 3.5.
            if (!(string.IsNullOrEmpty(decimalSeparatorSymbol)))
            {
                culture.NumberFormat.NumberDecimalSeparator = decimalSeparatorSymbol;
            }

            return culture;
        }
    }
}
