/*
 * Named constants for reading one workbook layout. Most are sheet names or marker cell texts, plus
 * regular expressions, a size limit and the file extension.
 */
namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    class Constants
    {
        public const string NewestVersion = "2.5.0.";
        public const string WorksheetOperationCell = "OPERATION";
        public const string WorksheetPlateResultsName = "Plate results";
        public const string WorksheetWellResultsName = "Well results";
        public const string WorksheetParametersName = "Parameters";
        public const string WorksheetParametersFirstCell = "PARAMETERS";
        public const string WorksheetMeasurementsModeCell = "MEASUREMENT MODE";
        public const string WorksheetOperationNameStartCell = "Temperature";
        public const string WorksheetDimensionsFirstCell = "PLATE FORMAT";
        /// <summary>
        /// The trailing tab is part of the text, so a match must include it.
        /// </summary>
        public const string WorksheetParametersVersionCell = "User interface program version\t";
        /// <summary>
        /// An optional "Filter " prefix, then a letters-only "technology" group, a hyphen, and the
        /// rest of the text as "type".
        /// </summary>
        public const string OperationNamePattern = @"^(?:(Filter) )?(?<technology>[a-zA-Z]+)-(?<type>.+)";
        public const string AlphaIndexPattern = @"^[a-zA-Z]+[1-9][0-9]*";
        /// <summary>
        /// Matches a trailing "(8x12)" form and captures height and width. The separator may be "x"
        /// or "X".
        /// </summary>
        public const string DimensionsPattern = @"\((?<height>[0-9]+)(x|X)(?<width>[0-9]+)\)$";
        public const long MaxFileSizeForRawData = 50000000;
        public const string FileExtension = ".xlsx";
    }
}
