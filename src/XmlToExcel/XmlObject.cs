namespace XmlToExcel
{
    /// <summary>
    /// The namespace of the report XML's Excel rendering attributes (prefix exr).
    /// </summary>
    public static class XmlObject
    {
        public const string ExcelReportXmlNamespace = "http://www.normerex.com/ReportExcelRender";
    }
}
