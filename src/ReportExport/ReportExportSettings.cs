/*
 * Holds a read-only snapshot of everything needed to export one Report: its paths, save format,
 * target, warning handler and macro source. It can be built from explicit arguments or copied from
 * a ReportConversionParameters. ReportExporterBase reads the Report and the other values from it
 * during export. Only the report and the parameters object are checked for null.
 */
using System;
using NormeRex.Data.Xml;
using NormeRex.Macro.Desktop;
using NormeRex.ReportXmlConversion;

namespace ReportExport
{
    internal class ReportExportSettings
    {
        private readonly Report report;
        private readonly string xmlFilePath;
        private readonly string templateFileDocxPath;
        private readonly string outputFilePath;
        private readonly FileSaveFormat saveFormat;
        private readonly TargetType target;
        private readonly SaamNotificationHandler saamWarningHandler;
        private readonly IMacroSource macroSource;

        /// <summary>
        /// Target defaults to Export and the XML path to null. This constructor never sets
        /// SaamWarningHandler or MacroSource, so both stay null. Null or empty paths are accepted
        /// without checks.
        /// </summary>
        public ReportExportSettings(Report report, string outputFilePath, string templateFileDocxPath, FileSaveFormat saveFormat, TargetType target = TargetType.Export, string xmlFilePath = null)
        {
            if (report == null) throw new ArgumentNullException(nameof(report));

            this.report = report;
            this.outputFilePath = outputFilePath;
            this.saveFormat = saveFormat;
            this.templateFileDocxPath = templateFileDocxPath;
            this.target = target;
            this.xmlFilePath = xmlFilePath;
        }

        public ReportExportSettings(Report report, ReportConversionParameters parameters)
        {
            // Parameters are checked before report. If both are null, the exception names
            // parameters.
            if (parameters == null) throw new ArgumentNullException(nameof(parameters));

            this.report = report ?? throw new ArgumentNullException(nameof(report));
            // Values are copied once here. Later edits to the parameters object are not seen by
            // this instance.
            xmlFilePath = parameters.XmlReportPath;
            templateFileDocxPath = parameters.TemplateFileDocxPath;
            outputFilePath = parameters.OutputFilePath;
            saveFormat = parameters.Format;
            target = parameters.TargetType;
            saamWarningHandler = parameters.NotificationHandler;
            macroSource = parameters.MacroSource;
        }

        public Report Report
        {
            get { return report; }
        }

        public string XmlFilePath
        {
            get { return xmlFilePath; }
        }

        public string TemplateFileDocxPath
        {
            get { return templateFileDocxPath; }
        }

        public string OutputFilePath
        {
            get { return outputFilePath; }
        }

        public FileSaveFormat SaveFormat
        {
            get { return saveFormat; }
        }

        /// <summary>
        /// Derived from Target on every read; true only for TargetType.Preview.
        /// </summary>
        internal bool IsPreview
        {
            get { return Target == TargetType.Preview; }
        }

        public TargetType Target
        {
            get { return target; }
        }

        public SaamNotificationHandler SaamWarningHandler
        {
            get { return saamWarningHandler; }
        }

        public IMacroSource MacroSource
        {
            get { return macroSource; }
        }
    }
}
