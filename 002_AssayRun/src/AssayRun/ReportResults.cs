namespace AssayRun
{
    /// <summary>
    /// The results of an analysis as the report's group table shows them. Only its layout choices
    /// stand here so far (the report elements write them as attributes); the matrices of results
    /// come with the analysis plug-ins.
    /// </summary>
    public class ReportResults
    {
        public enum Orientation
        {
            Horizontal,
            Vertical,
            OneGroupPerRow,
        }

        public enum SeparatorStyle
        {
            None,
            Solid,
            Dotted,
        }

        public class ColumnHeader
        {
            public enum Alignment
            {
                Left,
                Centre,
                Right,
            }
        }
    }
}
