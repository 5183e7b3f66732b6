using System.Linq;

namespace NormeRex.Constants
{
    /// <summary>
    /// This class defines constants which are related to NormeRex installed file structure.
    /// </summary>
    public static class FileConstants
    {
        //NormeRex file extensions for the new format (containing xml)
        #region File Extensions

        /// <summary>The extension for assay protocol files</summary>
        public const string AssayProtocolFileExtension  = ".assay-protocol";
        /// <summary>The extension for assay results files</summary>
        public const string AssayResultsFileExtension   = ".assay-results";
        /// <summary>The extension for assay layout files</summary>
        public const string AssayLayoutFileExtension    = ".assay-samplelayout";
        /// <summary>The extension of reports</summary>
        public const string AssayReportFileExtension    = ".report.xml";
        /// <summary>The extension of analysis controls</summary>
        public const string AnalysisControlFileExtension = ".analysiscontrol.xml";
        /// <summary>The extension of the configuration file for NormeRex 1.4 assays</summary>
        public const string AssayConfigFileExtension    = ".assay.xml";
        /// <summary>The extension the run details file</summary>
        public const string AssayRunDetailsFileExtension = ".assayRunDetails.xml";
        /// <summary>The extension of files containing bindings of inputs and outputs for assays</summary>
        public const string AssayBindingsFileExtension  = ".bindings.xml";
        /// <summary>The extension of files defining assay imports </summary>
        public const string AssayImportFileExtension     = ".import.xml";
        /// <summary>The extension of assay script files</summary>
        public const string AssayScriptFileExtension     = ".script.xml";
        /// <summary>The extension of DaqSettings files</summary>
        public const string DaqFileExtension = ".daq.xml";
        /// <summary>The extension of file path construction files</summary>
        public const string FilePathFileExtension = ".filepath.xml";
        /// <summary>The extension of result export lists</summary>
        public const string ResultsExportFileExtension = ".resultsexport.xml";

        // Image format extensions:
        /// <summary>The extension of bitmap format images</summary>
        public const string BitmapImageExtension = ".png";
        /// <summary>The extension of vector format images</summary>
        public const string VectorImageExtension = ".emf";

        // legacy Excess/LiquiChip file formats
        /// <summary>The extension of files containing 1.4 workouts</summary>
        public const string WorkoutProtocolFileExtension    = ".apr";
        /// <summary>The extension of files containing 1.4 worklists</summary>
        public const string WorkoutResultsFileExtension     = ".ars";
        /// <summary>The extension of files containing 1.4 layouts</summary>
        public const string WorkoutLayoutFileExtension      = ".mlo";
        /// <summary>The extension of files containing PDF report data</summary>
        public const string PdfReportFileExtension          = ".pdf";
        /// <summary>The extension of files containing XLS report data</summary>
        public const string XlsFileExtension                = ".xls";
        /// <summary>The extension of files containing XLS report data</summary>
        public const string XlsxFileExtension               = ".xlsx";
        /// <summary>The extension of files containing DOC format word documents</summary>
        public const string DocReportFileExtension          = ".doc";
        /// <summary>The extension of files containing DOCX format word documents</summary>
        public const string DocxReportFileExtension         = ".docx";

        // measurement file formats
        /// <summary>The extension of the MAP1 measurement file format</summary>
        public const string MeasurementsExtensionTxt = ".txt";
        /// <summary>The extension of the MAP2 measurement file format</summary>
        public const string MeasurementsExtensionXml = ".xml";
        /// <summary>The extension of the Managed Instrument Service format</summary>
        public const string MeasurementsExtensionDat = ".dat";

        // general file formats
        /// <summary>The extension of Xml files</summary>
        public const string XmlFileExtenstion = ".xml";
        /// <summary>The extension of Text files</summary>
        public const string TxtFileExtenstion = ".txt";
        /// <summary>The extension of Csv files</summary>
        public const string CsvFileExtenstion = ".csv";
        /// <summary>The extension of Html files</summary>
        public const string HtmlFileExtenstion = ".html";
        /// <summary>The extension of Xsl Transform files</summary>
        public const string XslTransformFileExtenstion = ".xslt";

        /// <summary>The extension for Calculation log xml files</summary>
        public const string CalculationXmlLogFileExtension  = ".calculationLog.xml";
        /// <summary>A log of the results computation steps from mAssays</summary>
        public const string CalculationLogFileExtension     = ".calculationLog.txt";
        /// <summary>A log of the errors that occured during processing</summary>
        public const string ErrorLogFileExtension           = ".errorLog.txt";

        /// <summary>The extension of quality control files</summary>
        public const string QualityControlFileExtension     = ".qc.xml";
        /// <summary>The extension of evaluation result files</summary>
        public const string EvaluationResultFileExtension   = ".evaluationresult.xml";
        /// <summary>The extension of curve files</summary>
        public const string CurveFileExtension              = ".curve.xml";

        /// <summary>The name of the nuv folder within results</summary>
        public const string ResultsNuvFolderName            = "nuv";
        /// <summary>The name of the MIS folder</summary>
        public const string MISFolderName                   = "MIS";

        #endregion File Extensions

        #region File Names

        /// <summary>
        /// The name ends with the same ".txt" as TxtFileExtenstion, but it is a separate literal.
        /// Changing the general text extension does not change this file name.
        /// </summary>
        public const string ProtocolAutoCommandsFileName        = "auto-commands.txt";
        /// <summary>
        /// This is ProtocolAutoCommandsFileName with ".bak" appended. If the primary name changes,
        /// this value must change with it or the two files no longer pair up by name.
        /// </summary>
        public const string ProtocolAutoCommandsBackupFileName  = "auto-commands.txt.bak";
        /// <summary>
        /// This equals "default" followed by AssayProtocolFileExtension, but it is written as one
        /// literal, so changing that extension does not update it. The base part "default" is 7
        /// characters, one under InnerFileNameMaximumLength.
        /// </summary>
        public const string ResultsInnerProtocolFileName        = "default.assay-protocol";
        /// <summary>
        /// This name carries a plain ".config" ending, not one of the ".xml" or ".config.xml" forms
        /// used by the other settings files here. Code that filters files by those extensions will
        /// not pick it up.
        /// </summary>
        public const string DefaultAdminDataConfigFileName      = "NormeRexSystem.config";
        /// <summary>/// The name of the extras file </summary>
        public const string ReportExtrasFileName                = "extras.report.xml";
        /// <summary>/// The name of the eactor naming file </summary>
        public const string ResultsNamingFileName               = "ResultsNaming.filepath.xml";
        /// <summary>
        /// The ending matches DocxReportFileExtension but is a separate literal, so a template
        /// saved under the ".doc" extension would not match this name.
        /// </summary>
        public const string ReportTemplateFileName              = "Template.docx";
        /// <summary>
        /// This differs from XslTransformFileName only by "Xlst" in place of "Xsl". Both are
        /// distinct file names, so editing the spelling of either one changes which file it refers
        /// to.
        /// </summary>
        public const string LegacyXslTransformFileName          = "XlstTransform.xslt";
        /// <summary>
        /// This shares the ".xslt" ending with XslTransformFileExtenstion and
        /// LegacyXslTransformFileName. Only the base part tells it apart from the legacy name.
        /// </summary>
        public const string XslTransformFileName                = "XslTransform.xslt";
        /// <summary>The name of the assembly containing the export plugin</summary>
        public const string ExportPluginFileName                = "ExportPlugin.dll";
        /// <summary>The name of the file containing configured QC settings for a protocol</summary>
        public const string ProtocolQCSettingsFileName          = "settings.qc.xml";
        /// <summary>The name of the file containing electronic signature settings</summary>
        public const string ElectronicSignaturesFileName        = "esig.xml";
        /// <summary>The name of the file containing the current Export Wizard configuration details</summary>
        public const string ExportWizardSettingsFileName        = "ews.config.xml";

        /// <summary>
        /// The name of the assay configuration uri, after that a number will be appended signifying
        /// the tov number
        /// </summary>
        public const string TovPrefixTemplate = "TOV{0}.";

        /// <summary>/// The name of the plugin which defines the PLA Analysis plugin </summary>
        public const string PlaPluginAssembly = "AssayPlugIns";
        /// <summary>/// The name of the PLA Plugin class </summary>
        public const string PlaPluginClass = "AssayPlugIns.QuantitativeMulti";
        /// <summary>/// The name of the plugin which defines the Matrix Transform plugin </summary>
        public const string MTAPluginAssembly = "MatrixTransform";
        /// <summary>/// The name of the Matrix Transform Plugin class </summary>
        public const string MTAPluginClass = "NormeRex.AnalysisPlugins.MatrixTransform.MatrixTransform";
        /// <summary>The standard .net extension (including the dot)</summary>
        public const string AssemblyFileExtension = ".dll";

        /// <summary>
        /// The maximum file name length of the inner file names of a protocol/result/report file
        /// </summary>
        public const int InnerFileNameMaximumLength = 8;

        /// <summary>
        /// The names of the various folders used within the assay filesets
        /// </summary>
        public const string AssembliesFolderName    = "Assemblies";
        /// <summary>
        /// These folder names are plain literals without path separators. Callers are expected to
        /// combine them with a parent path themselves.
        /// </summary>
        public const string ContentFolderName       = "Content";
        /// <summary>
        /// The logs folder is named apart from ScriptLogsFileExtension, so renaming one has no
        /// effect on the other.
        /// </summary>
        public const string LogsFolderName          = "Logs";
        /// <summary>
        /// This folder name is compared as written, so any change to its text or case gives a
        /// different folder name.
        /// </summary>
        public const string SettingsFolderName      = "Settings";
        /// <summary>
        /// Like the other folder names above, this value has no trailing separator. Appending one
        /// here would double separators wherever callers already add their own.
        /// </summary>
        public const string ExportMethodsFolderName = "ExportMethods";

        /// <summary>The extension of the script log files</summary>
        public const string ScriptLogsFileExtension = ".script.log";

        /// <summary>The name of the protocol wizard settings file</summary>
        public const string ProtocolWizardSettingsFileName = "pws.config.xml";

        /// <summary>The name of the import configuration file</summary>
        public const string ImportConfigFileName = "import.config.xml";

        /// <summary>The name of the best fit search settings file</summary>
        public const string BestFitSearchSettingsFileName = "bfs.config.xml";

        /// <summary>The name of the script editor settings file</summary>
        public const string ScriptEditorSettingsFileName = "ScriptEditor.config.xml";
        #endregion File Names
    }
}
