namespace NormeRex.Data.ReportConverter
{
    /// <summary>
    /// Constants used to receive default report converter binding values
    /// </summary>
    public static class ConvertersConstants
    {
        /// <summary>
        /// The default font name
        /// </summary>
        public const string DefaultFontName = "Tahoma";

        /// <summary>
        /// The default font size value in 10 pt (point)
        /// </summary>
        public const double DefaultFontSize = 10;

        /// <summary>
        /// The default chart width to fit to page.
        /// This is used in Excel renderer
        /// </summary>
        public const string ChartDefaultWidth = "auto";

        /// <summary>
        /// The default chart height.
        /// Use approximately 2/3 of the page height (3/4 is good at 96 DPI).
        /// This is used in Excel renderer
        /// </summary>
        public const string ChartDefaultHeight = "345pt";

        /// <summary>
        /// The QC report's content placeholder text that will be replaced by actual content 
        /// that corresponds to the QC component
        /// </summary>
        public const string QCContentPlaceholderID = @"{QCContentPlaceHolder}";
    }
}
