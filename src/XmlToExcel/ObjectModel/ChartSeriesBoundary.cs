namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// First and last cells (zero-based) of a series' X and Y values on the worksheet; the ranges
    /// are given in A1 form, e.g. "B3:B7".
    /// </summary>
    public class ChartSeriesBoundary
    {
        public int SeriesXStartCellRow { get; set; }

        public int SeriesXStartCellColumn { get; set; }

        public int SeriesXEndCellRow { get; set; }

        public int SeriesXEndCellColumn { get; set; }

        public int SeriesYStartCellRow { get; set; }

        public int SeriesYStartCellColumn { get; set; }

        public int SeriesYEndCellRow { get; set; }

        public int SeriesYEndCellColumn { get; set; }

        public string SeriesXRange
        {
            get { return GetRange(SeriesXStartCellRow, SeriesXStartCellColumn, SeriesXEndCellRow, SeriesXEndCellColumn); }
        }

        public string SeriesYRange
        {
            get { return GetRange(SeriesYStartCellRow, SeriesYStartCellColumn, SeriesYEndCellRow, SeriesYEndCellColumn); }
        }

        private static string GetRange(int startRow, int startColumn, int endRow, int endColumn)
        {
            return GetCellName(startRow, startColumn) + ":" + GetCellName(endRow, endColumn);
        }

        private static string GetCellName(int row, int column)
        {
            string name = string.Empty;
            for (int c = column + 1; c > 0; c = (c - 1) / 26)
                name = (char)('A' + (c - 1) % 26) + name;
            return name + (row + 1);
        }
    }
}
