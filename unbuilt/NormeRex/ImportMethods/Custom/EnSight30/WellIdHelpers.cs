using System;
using System.Text.RegularExpressions;

namespace NormeRex.ImportMethods.Custom.EnSight30 {
    internal static class WellIdHelpers {
        /// <summary>
        /// This function converts a well ID into the linear position. If the layout is for a 24 well plate, your position will be somewhere between 1-24, for a 96 well plate, between 1 - 96, 384 between 1 - 384, etc.
        /// </summary>
        public static int ConvertWellIdToPos(string wellId, int layoutWidth, int layoutHeight) {
            if (string.IsNullOrEmpty(wellId)) {
                throw new ArgumentException("WellID is not specified.");
            }

            // Only letters followed by digits pass, in either case. The letters are lowered below,
            // so "b3" and "B3" map alike.
            if (!Regex.IsMatch(wellId, @"^([A-Z]|[a-z])+[0-9]+$")) {
                throw new ArgumentException($"WellId {wellId} is not a valid Well ID");
            }

            //Extract letter part.
            var letter = Regex.Match(wellId, @"^([A-Z]|[a-z])+").ToString().ToLower();
            var number = int.Parse(Regex.Match(wellId, @"[0-9]+$").ToString().ToLower());

            // Subtracting 97 ('a') makes 'a' row 1. With two letters the first acts as a base-26
            // digit: "ab" gives 1 * 26 + 2 = 28.
            var rowNum = (1 + (letter[0] - 97));
            if (letter.Length == 2) {
                var rowNum2 = (1 + (letter[1] - 97));
                rowNum = (rowNum * 26) + rowNum2;
            }
            if (letter.Length > 2) {
                throw new NotSupportedException($"WellId {wellId} has more than two row letters.");
            }
            // Row-major and 1-based. "B3" on a 24-wide layout gives 1 * 24 + 3 = 27. The column is
            // not checked against layoutWidth.
            var pos = ((rowNum - 1) * layoutWidth) + number;
            return pos;
        }
    }
}
