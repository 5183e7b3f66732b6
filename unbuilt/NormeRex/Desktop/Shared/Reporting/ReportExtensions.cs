using NormeRex.ReportXmlConversion;

namespace NormeRex.Desktop.Shared.Reporting
{
    public static class ReportExtensions
    {
        /// <summary>
        /// Converts the reporting engine attribute in the Assay report xml file to the ConverterEngineType enum
        /// </summary>
        public static ConverterEngineType GetReportingEngineType(this Data.Xml.assayPdfReportingEngine engine)
        {
            switch (engine)
            {
                case Data.Xml.assayPdfReportingEngine.ChemBioSoft:
                    return ConverterEngineType.ChemBioSoft;
                case Data.Xml.assayPdfReportingEngine.ReportBuilder:
                    return ConverterEngineType.ReportBuilder;
                // iTextSharp is also the fallback for any unlisted engine value, so an unknown
                // value never throws here.
                case Data.Xml.assayPdfReportingEngine.iTextSharp:
                default:
                    return ConverterEngineType.iTextSharp;
            }
        }
    }
}
