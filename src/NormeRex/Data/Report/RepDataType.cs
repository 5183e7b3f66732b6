namespace NormeRex.Data.Report
{
    /// <summary>
    /// Indicates how the data in a matrix is represented in a report.
    /// </summary>
    public enum RepDataType
    {
        /// <summary>
        /// Indicates that the type of the data is undefined.
        /// </summary>
        None = 0,

        /// <summary>
        /// Indicates that the Float type data will be plotted.
        /// </summary>
        ThumbPlot = 1,

        /// <summary>
        /// Indicates a Y-only list type.
        /// </summary>
        ListY = 2,

        /// <summary>
        /// Indicates a matrix has x-y list type.
        /// </summary>
        ListXY = 3,

        /// <summary>
        /// Indictes the list of the values on the vertical axis with <see cref="NormeRex.Data.Xml.AxisType"/> as index values.
        /// </summary>
        ListIndexY = 4,

        /// <summary>
        /// Indicates that the heatmap view will be displayed.
        /// </summary>
        Heatmap = 5,
    }
}
