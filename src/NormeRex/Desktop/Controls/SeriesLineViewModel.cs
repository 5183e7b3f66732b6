namespace NormeRex.Desktop.Controls
{
    /// <summary>
    /// One line of the series table: the left column's label, the right column's text as shown, and
    /// the number it was computed from (series fills and paste set both).
    /// </summary>
    public class SeriesLineViewModel
    {
        public string LeftColumnData { get; set; }

        public string RightColumnData { get; set; }

        public double RightColumnNumericData { get; set; }
    }
}
