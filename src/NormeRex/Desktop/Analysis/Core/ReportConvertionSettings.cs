/*
 * Holds the options for converting an XML report into an output file: source and destination
 * paths, output format, a DOCX template path, the converter engine and an Excel rendering flag. It
 * is a plain mutable holder that checks nothing.
 */
using NormeRex.ReportXmlConversion;

namespace NormeRex.Desktop.Analysis.Core
{
    public class ReportConvertionSettings
    {
        private string _xmlReportPath;
        private string _outputFilePath;
        private string _templateFileDocxPath;
        /// <summary>
        /// The constructor sets nothing, so this starts at the enum's zero value.
        /// </summary>
        private ConverterEngineType _engineType;
        private bool _renderThumbPlotsAsBitmapForExcel;

        public ReportConvertionSettings()
        {
        }

        public string XmlReportPath
        {
            get { return _xmlReportPath; }
            set { _xmlReportPath = value; }
        }

        public string OutputFilePath
        {
            get { return _outputFilePath; }
            set { _outputFilePath = value; }
        }

        /// <summary>
        /// Format is the only property with an initializer; the paths start null and the flag
        /// starts false.
        /// </summary>
        public FileSaveFormat Format { get; set; } = FileSaveFormat.Xps;

        public string TemplateFileDocxPath
        {
            get { return _templateFileDocxPath; }
            set { _templateFileDocxPath = value; }
        }

        public ConverterEngineType EngineType
        {
            get { return _engineType; }
            set { _engineType = value; }
        }

        public bool RenderThumbPlotsAsBitmapForExcel
        {
            get { return _renderThumbPlotsAsBitmapForExcel; }
            set { _renderThumbPlotsAsBitmapForExcel = value; }
        }

    }
}
