namespace NormeRex.ReportXmlConversion
{
    /// <summary>
    /// Options for conversion target.
    /// </summary>
    public enum TargetType
    {
        /// <summary>
        /// When converting XML, create an export copy useful only for output to specific media.
        /// </summary>
        Export,

        /// <summary>
        /// When converting XML, create a view that can be used for previewing the content.
        /// </summary>
        Preview,

        /// <summary>
        /// No target chosen (an export request's default).
        /// </summary>
        Invalid
    }
}
