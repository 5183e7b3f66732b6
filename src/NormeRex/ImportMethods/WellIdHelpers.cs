/*
 * Converts a well ID of letters followed by digits into a one-based linear position: the letters
 * pick a block of layoutWidth positions, and the digits add an offset within that block.
 */
using System;
using System.Text.RegularExpressions;

namespace NormeRex.ImportMethods
{
    public static class WellIdHelpers
    {
        public static int ConvertWellIdToPos(string wellId, int layoutWidth, int layoutHeight)
        {
            if (string.IsNullOrEmpty(wellId))
                throw new ArgumentException("WellID is not specified.");

            if (!Regex.IsMatch(wellId, @"^([A-Z]|[a-z])+[0-9]+$"))
                throw new ArgumentException($"WellId {wellId} is not a valid Well ID");

            var wellColumnStr = Regex.Match(wellId, @"^([A-Z]|[a-z])+").ToString().ToLower();
            var wellRowStr = Regex.Match(wellId, @"[0-9]+$").ToString().ToLower();

            var rowNum = int.Parse(wellRowStr);

            // Letters are lower-cased first, so "b" and "B" both give 2; two letters count like
            // spreadsheet columns, so "AA" gives 1*26+1 = 27.
            var columnNumber = 1 + wellColumnStr[0] - 'a'; //single-letter columns are just letters.
            if (wellColumnStr.Length == 2)
            {
                var secondColumnNumber = 1 + wellColumnStr[1] - 'a';
                columnNumber = (columnNumber * 26) + secondColumnNumber;
            }

            if (wellColumnStr.Length > 2)
                throw new NotSupportedException();

            // For example, "B3" with layoutWidth 12 gives (2-1)*12+3 = 15; three or more letters
            // throw before this point.
            return ((columnNumber - 1) * layoutWidth) + rowNum;
        }
    }
}
