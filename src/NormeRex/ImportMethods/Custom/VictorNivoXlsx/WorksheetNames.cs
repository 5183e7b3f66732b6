/*
 * Holds the three known worksheet names and maps each WorksheetType to its name.
 */
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class WorkSheetNames.
    /// </summary>
    internal static class WorksheetNames
    {
        public const string PlateResults = "Plate results";
        public const string WellResults = "Well results";
        public const string Parameters = "Parameters";

        /// <summary>
        /// Yields the names in the same order as the constants are declared.
        /// </summary>
        public static IEnumerable<string> Enumerate()
        {
            yield return PlateResults;
            yield return WellResults;
            yield return Parameters;
        }

        public static string ForType(WorksheetType type)
        {
            switch (type)
            {
                case WorksheetType.Plate:
                    return PlateResults;
                case WorksheetType.Well:
                    return WellResults;
                case WorksheetType.Parameters:
                    return Parameters;
                // Any other type value gives an empty string instead of throwing.
                default:
                    return string.Empty;
            }
        }
    }
}
