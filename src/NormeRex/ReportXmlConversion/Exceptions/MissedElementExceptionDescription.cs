/*
 * Holds one column-count mismatch: the expected and actual counts, the row number, and whether the
 * header row is meant.
 */
namespace NormeRex.ReportXmlConversion.Exceptions {
    public class MissedElementExceptionDescription {
        public int RowNumber { get; set; }
        public int Expected { get; set; }
        public int Current { get; set; }
        public bool IsHeader { get; set; }
    }
}
