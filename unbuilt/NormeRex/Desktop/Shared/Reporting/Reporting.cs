/*
 * Exports a saved report XML file either by applying an XSLT stylesheet to it or by converting it
 * to a document format through XmlConverter. For the converter path, ConvertXmlReport first calls
 * BeforeConvertXmlReport, which builds ReportConversionParameters from the protocol (output path,
 * engine, DOCX template). It then calls InternalConvertXmlReport, which deserializes the report,
 * adds template and protection settings and runs the conversion, returning the output path or an
 * empty string on failure. The remaining extension methods map a ResultsExport target,
 * ReportFormat or FileSaveFormat to a file extension, a save format or a security Operation.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using log4net;
using NormeRex.AssayPackageManager;
using NormeRex.Common;
using NormeRex.Data.Persistence;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.ViewModel;
using NormeRex.ReportXmlConversion;
using NormeRex.Data.Xml;


namespace NormeRex.Desktop.Shared.Reporting
{
    /// <summary>
    /// Holds no state; every member is static, and the public helpers are extension methods over
    /// ResultsExport, ReportFormat, FileSaveFormat or IAssayPackageProtocol.
    /// </summary>
    public static class Reporting
    {
        /// <summary>
        /// Performs xslt (Extensible Stylesheet Language Transformation) export of report xml-file.
        /// </summary>
        /// <param name="reportFilePath">Report xml-file that must be exported.</param>
        /// <param name="outputFilePath">Output file path.</param>
        /// <param name="xsltFilePath">Xslt transformation file path.</param>
        /// <param name="errorMessage">Error message during the export.</param>
        public static bool XsltTransformExport(string reportFilePath, string outputFilePath, string xsltFilePath, out string errorMessage)
        {
            // errorMessage stays empty only on success; every path that returns false sets a
            // message first.
            errorMessage = String.Empty;

            // The stylesheet path must be given and must exist, but the report path is only
            // checked for being non-empty, so a missing report file fails inside the try and
            // reaches the caller as the generic failure message.
            if (string.IsNullOrEmpty(xsltFilePath))
            {
                errorMessage = "Please specify XSLT transformation file.";
                return false;
            }
            if (!File.Exists(xsltFilePath))
            {
                errorMessage = "XSLT transformation file does not exist.";
                return false;
            }
            if (string.IsNullOrEmpty(reportFilePath))
            {
                errorMessage = "Report file does not exist.";
                return false;
            }

            try
            {
                // DTD declarations in the report are skipped and no external resources are
                // resolved while reading it.
                var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                XPathDocument xPathDoc;
                // The reader can be disposed right after loading because XPathDocument reads the
                // whole report into memory.
                using (var reader = XmlReader.Create(reportFilePath, readerSettings))
                {
                    xPathDoc = new XPathDocument(reader);
                }
                XslCompiledTransform xslt = new XslCompiledTransform();

                // Load compiles the stylesheet; an invalid stylesheet throws XsltException and
                // gets the message asking the user to review the XSLT document.
                xslt.Load(xsltFilePath);
                XmlTextWriter xmltTextWriter = default(XmlTextWriter);
                try
                {                    
                    // The output file is created or overwritten as UTF-16 text; Transform is
                    // passed no stylesheet arguments.
                    xmltTextWriter = new XmlTextWriter(outputFilePath, Encoding.Unicode);
                    xslt.Transform(xPathDoc, null, xmltTextWriter);
                    xmltTextWriter.Flush();
                }
                finally
                {
                    // The writer is still null if its constructor threw (for example on an
                    // unwritable path), so Close runs only on a created writer, and it releases
                    // the file even when Transform throws.
                    if (xmltTextWriter != null)
                        xmltTextWriter.Close();
                }

                return true;
            }
            catch (XsltException xsle)
            {
                errorMessage = "The XSLT export failed. Please review your XSLT document.";
                Logger.Write.Error("The XSLT export failed.", xsle);                
                return false;
            }
            catch (Exception ex)
            {
                errorMessage = "The XSLT export failed.";
                Logger.Write.Error("The XSLT export failed.", ex);
                return false;
            }
        }

        /// <summary>
        /// Mutates parameters and returns the output path on success or an empty string when
        /// conversion fails; exceptions from deserialization or the security lookups happen before
        /// the try and propagate to the caller.
        /// </summary>
        static string InternalConvertXmlReport(ReportConversionParameters parameters)
        {
            // With no output path, a temporary path is generated from the format's extension and
            // written back into parameters, so Convert and the returned value use the same path.
            if (string.IsNullOrEmpty(parameters.OutputFilePath))
            {
                var ext = XmlConverter.GetExtensionFromSaveFormat(parameters.Format);
                parameters.OutputFilePath = FilePathHelper.Instance.GenerateTemporaryFilePath(ext, "Report");
            }

            var report = NormeRexObjectSerializer.DeserializeFile<NormeRex.Data.Xml.Report>(parameters.XmlReportPath);

            // The template replaces the deserialized WordTemplate only when the path is set and
            // the file exists.
            if (!string.IsNullOrEmpty(parameters.TemplateFileDocxPath))
            {
                if (File.Exists(parameters.TemplateFileDocxPath))
                {
                    report.WordTemplate = parameters.TemplateFileDocxPath;
                }
            }

            var password = EnhancedSecurity.GetReportProtectionPassword();

            // Protection is added only when enhanced security is enabled, the password is
            // non-empty and the format's protect operation is allowed; PDF and other formats pass
            // through unprotected.
            if (EnhancedSecurity.Client.IsEnabled)
            {
                if (!string.IsNullOrEmpty(password))
                {
                    switch (parameters.Format)
                    {
                        case FileSaveFormat.Xls:
                        case FileSaveFormat.Xlsx:
                            if (EnhancedSecurity.CanPerformOperation(Security.Operations.ExportDataXLSXProtect, false, false))
                            {
                                report.Protect = ReportProtect.ReadOnlyProtection;
                                // Each protection value is set together with its Specified flag,
                                // the pattern by which an optional enum field counts as present.
                                report.ProtectSpecified = true;
                                report.ProtectionPassword = password;
                            }
                            break;
                        case FileSaveFormat.Doc:
                        case FileSaveFormat.Docx:
                            if (EnhancedSecurity.CanPerformOperation(Security.Operations.ExportDataDOCXProtect, false, false))
                            {
                                // Word output takes its protection level from the security
                                // settings, while spreadsheets are always read-only protected.
                                report.ProtectWord = EnhancedSecurity.GetWordProtectionLevel(); 
                                report.ProtectWordSpecified = true;
                                report.WordProtectionPassword = password;
                            }
                            break;
                    }
                }
            }

            try
            {
                // GetDirectoryName returns null for a root path, hence the check; the folder is
                // created so Convert can write into it.
                var dir = Path.GetDirectoryName(parameters.OutputFilePath);
                if (dir != null && !Directory.Exists(dir))
                {
                    DirectoryInfo di = Directory.CreateDirectory(dir);
                }

                XmlConverter.Convert(report, parameters);
                return parameters.OutputFilePath;
            }
            catch (Exception ex)
            {
                // All conversion settings are logged so a failed export can be reproduced, and the
                // empty return tells ConvertXmlReport's caller that no file was produced.
                Logger.Write.Error("The report conversion failed with the given settings: (" +
                                    $"xml: {parameters.XmlReportPath}, " +
                                    $"format: {parameters.Format}, " +
                                    $"engine: {parameters.EngineType}, " +
                                    $"output: {parameters.OutputFilePath})", ex);
                return String.Empty;
            }
        }


        /// <summary>
        /// Throws ArgumentNullException for a null protocol; with no target path it generates a
        /// temporary file path from the format's extension.
        /// </summary>
        static ReportConversionParameters BeforeConvertXmlReport(this IAssayPackageProtocol protocol, string xmlFilePath, FileSaveFormat format,
            string targetFilePath = null, bool renderThumbPlotsAsBitmapForExcel = false,
            SaamNotificationHandler notificationHandler = null)
        {
            if (protocol == null) { throw new ArgumentNullException(nameof(protocol)); }
            var ext = XmlConverter.GetExtensionFromSaveFormat(format);
            var outputFilePath = string.IsNullOrEmpty(targetFilePath)
                ? FilePathHelper.Instance.GenerateTemporaryFilePath(ext, String.Empty)
                : targetFilePath;

            // If the assay XML, its root element or the pdfReportingEngine attribute is missing,
            // or the value does not parse, TryParse leaves engineType at its default value, which
            // GetReportingEngineType then maps.
            Enum.TryParse(protocol?.AssayXml?.DocumentElement?.Attributes["pdfReportingEngine"]?.Value, out assayPdfReportingEngine engineType);
            var savedReportingEngine = engineType.GetReportingEngineType();

            // Only PDF uses the engine configured in the assay; for example Docx always takes the
            // engine XmlConverter assigns to that format.
            var parameters = new ReportConversionParameters
            {
                XmlReportPath = xmlFilePath,
                OutputFilePath = outputFilePath,
                Format = format,

                EngineType = format == FileSaveFormat.Pdf
                                    ? savedReportingEngine
                                    : XmlConverter.GetEngineTypeFromSaveFormat(format),
                RenderThumbPlotsAsBitmapForExcel = renderThumbPlotsAsBitmapForExcel,
                NotificationHandler = notificationHandler
            };

            // The protocol's DOCX template is attached only for the OpenXml engine and only if the
            // file exists; InternalConvertXmlReport checks existence again before applying it.
            var reportPath = protocol.ReportTemplateDocxPath;
            if (parameters.EngineType == ConverterEngineType.OpenXml)
            {
                if (File.Exists(reportPath))
                {
                    parameters.TemplateFileDocxPath = reportPath;
                }
            }

            return parameters;
        }

        /// <summary>
        /// Public entry point; a null protocol or an unreadable report XML throws rather than
        /// returning an empty string.
        /// </summary>
        public static string ConvertXmlReport(this IAssayPackageProtocol protocol, string xmlFilePath, FileSaveFormat format,
            string targetFilePath = null, bool renderThumbPlotsAsBitmapForExcel = false, SaamNotificationHandler notificationHandler = null)
        {
            var parameters = protocol.BeforeConvertXmlReport(xmlFilePath, format, targetFilePath, renderThumbPlotsAsBitmapForExcel, notificationHandler);
            var outputReport = InternalConvertXmlReport(parameters);

            // The caller gets an empty string when conversion failed, as returned by
            // InternalConvertXmlReport.
            return outputReport;
        }


        /// <summary>
        /// Extensions include the leading dot; for Xslt targets the configured extension is
        /// returned as given with ".xml" as fallback, and PlugIn or unknown targets return an empty
        /// string.
        /// </summary>
        public static string GetExportResultsExtension(this ResultsExport configuration)
        {
            switch (configuration.TargetType)
            {
                case ResultsExportTargetType.Pdf:
                    return ".pdf";
                case ResultsExportTargetType.Xls:
                    return ".xls";
                case ResultsExportTargetType.Xlsx:
                    return ".xlsx";
                case ResultsExportTargetType.Doc:
                    return ".doc";
                case ResultsExportTargetType.Docx:
                    return ".docx";
                case ResultsExportTargetType.Xml:
                    return ".xml";
                case ResultsExportTargetType.Xslt:
                    // XsltOptions is dereferenced without a check, so Xslt configurations must
                    // carry it.
                    if (!string.IsNullOrEmpty(configuration.XsltOptions.XsltExtention))
                    {
                        return configuration.XsltOptions.XsltExtention;
                    }
                    return ".xml";
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Only the five document targets map to a converter format; Xml, Xslt, PlugIn and unknown
        /// targets return the zero value of FileSaveFormat.
        /// </summary>
        public static FileSaveFormat GetExportResultsSaveFormat(this ResultsExport configuration)
        {
            switch (configuration.TargetType)
            {
                case ResultsExportTargetType.Pdf:
                    return FileSaveFormat.Pdf;
                case ResultsExportTargetType.Xls:
                    return FileSaveFormat.Xls;
                case ResultsExportTargetType.Xlsx:
                    return FileSaveFormat.Xlsx;
                case ResultsExportTargetType.Doc:
                    return FileSaveFormat.Doc;
                case ResultsExportTargetType.Docx:
                    return FileSaveFormat.Docx;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Maps each target type to the security Operation checked before exporting; unmapped
        /// targets return null.
        /// </summary>
        public static Operation GetOperation(this ResultsExport configuration)
        {
            switch (configuration.TargetType)
            {
                case ResultsExportTargetType.Pdf:
                    return Operations.ExportDataPDF;
                case ResultsExportTargetType.Xml:
                    return Operations.ExportDataXML;
                case ResultsExportTargetType.Xls:
                    return Operations.ExportDataXLS;
                case ResultsExportTargetType.Xlsx:
                    return Operations.ExportDataXLSX;
                case ResultsExportTargetType.Doc:
                    return Operations.ExportDataDOC;
                case ResultsExportTargetType.Docx:
                    return Operations.ExportDataDOCX;
                case ResultsExportTargetType.Xslt:
                    return Operations.ExportDataXSLT;
                case ResultsExportTargetType.PlugIn:
                    return Operations.ExportDataPlugIn;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Unknown and any unlisted value return null.
        /// </summary>
        public static Operation GetOperation(this ReportFormat format)
        {
            switch (format)
            {
                case ReportFormat.Pdf:
                    return Operations.ExportDataPDF;
                case ReportFormat.Xlsx:
                    return Operations.ExportDataXLSX;
                case ReportFormat.Docx:
                    return Operations.ExportDataDOCX;
                case ReportFormat.Xml:
                    return Operations.ExportDataXML;
                case ReportFormat.Xslt:
                    return Operations.ExportDataXSLT;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only Pdf, Xlsx and Docx map; Xls and Doc return null here even though the ResultsExport
        /// overload maps them.
        /// </summary>
        public static Operation GetOperation(this FileSaveFormat format)
        {
            switch (format)
            {
                case FileSaveFormat.Pdf:
                    return Operations.ExportDataPDF;
                case FileSaveFormat.Xlsx:
                    return Operations.ExportDataXLSX;
                case FileSaveFormat.Docx:
                    return Operations.ExportDataDOCX;
                default:
                    return null;
            }
        }

        /// <summary>
        /// These are exactly the targets for which GetExportResultsSaveFormat falls back to its
        /// zero value, apart from unknown values.
        /// </summary>
        public static bool IsCustomExport(this ResultsExport configuration)
        {
            return (configuration.TargetType == ResultsExportTargetType.Xml) 
                    || (configuration.TargetType == ResultsExportTargetType.Xslt)
                    || (configuration.TargetType == ResultsExportTargetType.PlugIn);
        }
    }
}
