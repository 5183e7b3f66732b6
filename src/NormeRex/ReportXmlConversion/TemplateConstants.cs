namespace NormeRex.ReportXmlConversion
{
    /// <summary>
    /// Defines literal values utilized for determining hyperlink locations and rule reference points.
    /// </summary>
    public static class TemplateConstants
    {
        /// <summary>
        /// To be considered telling the report writing code should set up data environment variables for a comment 
        /// on a field defined in the active template.
        /// </summary>
        public const string TemplateCommentAuthor = "NormeRex Desktop";

        /// <summary>
        /// Value evaluated as the location to be replaced with a selectable item that will redirect the client to another area of the report by way of a selectable action present in the host application.
        /// </summary>
        public const string AdviseMessageHyperlinkPlaceholder = "{link}";
    }
}
