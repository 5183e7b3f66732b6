/*
 * Converts a letters-plus-digits well ID such as B3 into a 1-based row-major position on a plate
 * layout.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

namespace NormeRex.ImportMethods.Custom.EnSight20
{
    [SuppressMessage("Style", "IDE1006:Naming Styles",
        Justification = "No, I don't want to support this")]
    internal static class WellIdHelpers
    {
        public static int ConvertWellIdToPos(string wellId, int layoutWidth, int layoutHeight)
        {
            if (string.IsNullOrEmpty(wellId))
            {
                throw new ArgumentException("WellID is not specified.");
            }

            if (!Regex.IsMatch(wellId, @"^([A-Z]|[a-z])+[0-9]+$"))
            {
                throw new ArgumentException($"WellId {wellId} is not a valid Well ID");
            }

            // Letters are lowercased, so a1 and A1 map to the same position.
            var row = Regex.Match(wellId, @"^([A-Z]|[a-z])+").ToString().ToLower();
            var column = int.Parse(Regex.Match(wellId, @"[0-9]+$").ToString().ToLower());

            // Letters count from a=1, and two letters combine as first*26+second, so AA gives 27.
            // IDs with more than two letters throw.
            int rowNum = 1 + row[0] - 'a';
            if (row.Length == 2)
            {
                var rowNum2 = 1 + row[1] - 'a'; //row == 2; we assume only the active maxium is 2
                rowNum = rowNum*26 + rowNum2;
            }

            if (row.Length > 2)
            {
                throw new NotImplementedException();
            }

            // For example, B3 on a 12-wide layout gives (2-1)*12+3 = 15.
            return ((rowNum - 1)*layoutWidth) + column;
        }
    }
}
