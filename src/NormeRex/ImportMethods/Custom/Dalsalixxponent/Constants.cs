/*
 * Shared text markers that Parser and FileIntegrityValidator match against raw lines; the line
 * headers keep their CSV double quotes because they are compared before any quote removal.
 */
namespace NormeRex.ImportMethods.Custom.Dalsalixxponent
{
    internal static class Constants
    {
        public const string ProgramLineHeader = "\"Program\"";
        public const string BuildLineHeader = "\"Build\"";
        public const string DateLineHeader = "\"Date\"";
        public const string ProtocolLineHeader = "\"ProtocolPlate\"";
        public const string DataTypeMedianLineHeader = "\"DataType:\",\"Median\"";
        public const string LocationMatrixHeader = "Location";
        public const string SampleMatrixHeader = "Sample";
        public const string TotalEventsMatrixHeader = "Total Events";
        /// <summary>
        /// Lines from the first one starting with this marker onward are left out of the
        /// checksummed content.
        /// </summary>
        public const string CRCRegionLine = "-- CRC --";
        public const string CRCHeader = "CRC32: ";
    }
}
