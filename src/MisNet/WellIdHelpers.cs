/*
 * Converts a well ID such as "B3" into a 1-based, row-major position: the leading letters choose
 * the row and the trailing number the column in rows of layoutWidth wells.
 */
using System;
using System.Text.RegularExpressions;

namespace MisNet {
    public class WellIdHelpers {
        public static int ConvertWellIdToPos(string wellId, int layoutWidth, int layoutHeight) {
            if (string.IsNullOrEmpty(wellId)) {
                throw new ArgumentException("WellID is not specified.");
            }

            if (!Regex.IsMatch(wellId, @"^([A-Z]|[a-z])+[0-9]+$")) {
                throw new ArgumentException(string.Format("WellId {0} is not a valid Well ID", wellId));
            }
            string name = Regex.Match(wellId, @"^([A-Z]|[a-z])+").ToString().ToLower();
            int number = Int32.Parse(Regex.Match(wellId, @"[0-9]+$").ToString().ToLower());

            // Row letters are case-insensitive, and 'a' through 'z' give rows 1 to 26. Two letters
            // give first*26 + second, so "AB" is row 28. With width 12, "B3" maps to (2-1)*12+3 =
            // 15.
            int pos = 1 + name[0] - 'a';
            if (name.Length == 2) {
                int pos2 = 1 + name[1] - 'a';
                pos = pos * 26 + pos2;
            }

            if (name.Length > 2) {
                throw new NotSupportedException(string.Format("WellId {0} has more than two row letters.", wellId));
            }

            return (pos - 1) * layoutWidth + number;
        }
    }
}
