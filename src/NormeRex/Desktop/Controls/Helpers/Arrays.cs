using NormeRex.Data;

namespace NormeRex.Desktop.Controls.Helpers
{
    /// <summary>
    /// Class holding methods enabling packing/unpacking of array strings
    /// </summary>
    public static class Arrays
    {
        /// <summary>
        /// Packs the strings.
        /// </summary>
        /// <param name="strings">The strings.</param>
        public static string Pack(string[] strings)
        {
            // Round-trips with Unpack through the same CSV formatter, so separators inside items
            // are handled by quoting there.
            return CsvFormatter.ConvertToCsv(strings);
        }

        /// <summary>
        /// Unpacks the string.
        /// </summary>
        /// <param name="string">The string.</param>
        /// <returns></returns>
        public static string[] Unpack(string @string)
        {
            return CsvFormatter.ReadCsvToStrings(@string);
        }
    }

}
