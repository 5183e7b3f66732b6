using NormeRex.Data.Xml;

namespace NormeRex.ReportXmlConversion
{
    /// <summary>
    /// Interface used for converting XML reports to other file formats.
    /// </summary>
    public interface IXmlReportConverter
    {
        /// <summary>
        /// Converts NormeRex XML based on an extended report to the supported export type(s) defined in the parameters object.
        /// </summary>
        /// <param name="parameters">The configuration of how to perform the conversion.</param>
        void Convert(ReportConversionParameters parameters);

        /// <summary>
        /// Converts NormeRex XML based on an extended report to the supported export type(s) defined in the parameters object.
        /// </summary>
        /// <param name="report">The report description for the content on how to duplicate it for the desired conversion format.</param>
        /// <param name="parameters">The configuration of how to perform the conversion.</param>
        void Convert(Report report, ReportConversionParameters parameters);

        /// <summary>
        /// Converts a file path to another path in one call. Unless the caller passes them, the
        /// engine is Default and the target is Export; per the format docs, Auto cannot be used
        /// with XML data, so give an explicit saveFormat.
        /// </summary>
        void Convert(string xmlFilePath, string outputFilePath, FileSaveFormat saveFormat, ConverterEngineType engineType = ConverterEngineType.Default, TargetType targetType = TargetType.Export);
    }
}
