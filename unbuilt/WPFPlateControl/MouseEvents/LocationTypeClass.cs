/*
 * Mutable holder for a location: an integer position, row and column header text, combined
 * row/column text and a NotOnPlate flag. No value is derived from another, so callers set each one
 * independently.
 */
namespace WPFPlateControl.MouseEvents
{
    public class LocationTypeClass
    {
        private int position;
        private string rowHeader;
        private string colHeader;
        private string rowCol;
        private bool notOnPlate;

        public int Position { get => position; set => position = value; }
        public string RowHeader { get => rowHeader; set => rowHeader = value; }
        public string ColHeader { get => colHeader; set => colHeader = value; }
        public string RowCol { get => rowCol; set => rowCol = value; }
        public bool NotOnPlate { get => notOnPlate; set => notOnPlate = value; }
    }
}
