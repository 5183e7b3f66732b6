/*
 * Builds comma-separated lists of embedded XSD resource references, each formed as the assembly
 * name, a slash, the resource prefix and a schema file name. Each method returns a fixed bundle: a
 * large one for matrix transform analysis, one for reports and one for quality control. The report
 * schemas appear in both the first and second bundles, but in a different order; the strings are
 * returned as written, with no trailing comma.
 */
namespace NormeRex.Data.Helpers
{
    public static class SchemaBundles
    {
        /// <summary>
        /// The resources keep the name of the former assembly NormeRex.Data; they are embedded in the one library, NormeRex.
        /// </summary>
        private const string AssemblyName = "NormeRex";
        /// <summary>
        /// Resource prefix, giving references such as NormeRex/NormeRex.Data.XSD.ReportTypes.xsd.
        /// </summary>
        private const string XsdFilePath = "NormeRex.Data" + ".XSD";

        /// <summary>
        /// Thirteen schemas: script, search, all report and render schemas, chart customizations
        /// and the three matrix transform analysis schemas.
        /// </summary>
        public static string GetMtaSchemaBundle()
        {
            return AssemblyName + "/" + XsdFilePath + ".ScriptBase.xsd," + AssemblyName + "/" + XsdFilePath + ".BestFitSearch.xsd," +
                   AssemblyName + "/" + XsdFilePath + ".ReportTypes.xsd," + AssemblyName + "/" + XsdFilePath + ".ReportSchema.xsd," +
                   AssemblyName + "/" + XsdFilePath + ".ReportBaseSchema.xsd," + AssemblyName + "/" + XsdFilePath + ".ReportExcelRender.xsd," +
                   AssemblyName + "/" + XsdFilePath + ".ReportWordRender.xsd," + AssemblyName + "/" + XsdFilePath + ".ReportSlidesRender.xsd," +
                   AssemblyName + "/" + XsdFilePath + ".ReportHtmlRender.xsd," + AssemblyName + "/" + XsdFilePath + ".ChartCustomizations.xsd," +
                   AssemblyName + "/" + XsdFilePath + ".MatrixTransformAnalysisCommon.xsd," + AssemblyName + "/" + XsdFilePath + ".MatrixTransformAnalysisReports.xsd," +
                   AssemblyName + "/" + XsdFilePath + ".MatrixTransformAnalysis.xsd";
        }

        /// <summary>
        /// Seven report schemas, with ReportSchema last.
        /// </summary>
        public static string GetReportSchemaBundle()
        {
            return AssemblyName + "/" + XsdFilePath + ".ReportTypes.xsd," + AssemblyName + "/" + XsdFilePath + ".ReportBaseSchema.xsd," +
                AssemblyName + "/" + XsdFilePath + ".ReportExcelRender.xsd," + AssemblyName + "/" + XsdFilePath + ".ReportSlidesRender.xsd," +
                AssemblyName + "/" + XsdFilePath + ".ReportWordRender.xsd," + AssemblyName + "/" + XsdFilePath + ".ReportHtmlRender.xsd," +
                AssemblyName + "/" + XsdFilePath + ".ReportSchema.xsd";
        }

        /// <summary>
        /// Three schemas: the report base, quality control and chart customizations.
        /// </summary>
        public static string GetQualityControlSchemaBundle()
        {
            return AssemblyName + "/" + XsdFilePath + ".ReportBaseSchema.xsd," + AssemblyName + "/" + XsdFilePath + ".QualityControl.xsd," +
                AssemblyName + "/" + XsdFilePath + ".ChartCustomizations.xsd";
        }
    }
}
