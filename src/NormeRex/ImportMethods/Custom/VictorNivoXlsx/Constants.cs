/*
 * Shared cell labels, regular expressions and size and extension constants for reading these
 * workbooks; the patterns drive operation-name parsing and row detection.
 */
namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    internal static class Constants
    {
        public const string WorksheetOperationCell = "OPERATION";
        public const string WorksheetOperationNameStartCell = "Temperature";
        public const string WorksheetParametersVersionCell = "User interface program version";

        public const string OperationTypeRegex = @"(Plate|Well|Stacker)?\s*(?<type>Spectrum|EndPoint|Scan|Z-Focus Scan|Kinetics)(\s*\(\d+\))?";
        /// <summary>
        /// For example, "Filter ABS-Plate EndPoint (2)" matches, with technology capturing ABS and
        /// type capturing EndPoint.
        /// </summary>
        public const string OperationNamePattern = @"^(?:(Filter) )?(?<technology>[\w]+)([\w\(\)\s]+)?-" + OperationTypeRegex;
        public const string AlphaIndexPattern = "^[a-zA-Z]+[1-9][0-9]*";

        public const long MaxFileSizeForRawData = 50_000_000;
        public const string ExcelFileExtension = ".xlsx";
        public const string MadFileExtension = ".mad";
    }
}
