using System;
using System.Linq;

namespace NormeRex.Constants
{
    /// <summary>
    /// This class contains helper methods for working with extensions
    /// </summary>
    public static class Extensions
    {
        #region Constants

        /// <summary>
        /// These literals repeat FileConstants.XlsFileExtension and XlsxFileExtension as separate
        /// values, so a change to one list must be made in the other by hand.
        /// </summary>
        private static readonly string[] ExcelExtensions = { ".xls", ".xlsx" };

        #endregion Constants

        #region Public methods

        /// <summary>
        /// Determines whether or not the given file path has an Excel extension
        /// </summary>
        /// <param name="path">The path to analyze</param>
        /// <returns>Returns whether or not the given path has an Excel extention</returns>
        public static bool IsExcelPath( this string path )
        {
            // Returning early for null or empty keeps EndsWith from being called on a null path.
            if ( string.IsNullOrEmpty( path ) ) return false;

            // The match is ordinal and ignores case, so "Data.XLSX" is accepted. Only the final
            // suffix counts, so "data.xlsx.bak" returns false. ".xls" never matches an ".xlsx"
            // path because the last character differs.
            return ExcelExtensions.Any( c => path.EndsWith( c, StringComparison.OrdinalIgnoreCase ) );
        }

        #endregion Public methods
    }
}
