namespace NormeRex.ReportXmlConversion
{
    /// <summary>
    /// Defines the different types of conversion engines available.
    /// </summary>
    public enum ConverterEngineType
    {
        /// <summary>
        /// Not specified.
        /// </summary>
        Default,

        /// <summary>
        /// Microsoft Office Word.
        /// </summary>
        Word,

        /// <summary>
        /// Microsoft Office Slides.
        /// </summary>
        Slides,

        /// <summary>
        /// Microsoft Office Excel.
        /// </summary>
        Excel,

        /// <summary>
        /// HyperText Markup Language files.
        /// </summary>
        HTML
    }
}
