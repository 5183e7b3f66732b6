/*
 * Holds the state that import wizard steps share through settable properties: the chosen source,
 * the preview and spreadsheet files, the cell range and references, and the parse settings.
 * Subclasses supply the target data type and the supported measurements.
 */
using System;
using System.Linq;
using System.IO;
using NormeRex.Constants;
using NormeRex.Data.Import;
using DataType = NormeRex.Data.DataType;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.Desktop.Wizard.Steps
{
    public abstract class ImportWizardContextBase
    {
        public abstract DataType TargetDataType { get; }
        public ImportSource FileSelection { get; set; }
        public IImportFile PreviewFile { get; set; }
        public IImportFile SpreadsheetFile { get; set; }
        public string CellsRange { get; set; }
        public CellsReferences CellsReferences { get; set; }
        public ImportParseSettings ParseSettings { get; set; }
        public ImportListParseSettings ListParseSettings { get; set; }
        public ImportMeta[] CellsMetaSettings { get; set; }
        /// <summary>
        /// This is false when no source is selected; otherwise only the first (or single) selected
        /// source's path is checked for being an Excel path.
        /// </summary>
        public bool IsExcelFileImport { get { return FileSelection == null ? false : FileSelection.GetFirstOrSingle().Path.IsExcelPath(); } }
        public bool IsFallbackImport { get; set; }
        public abstract Data.SupportedMeasurements Measurements { get; }

        /// <summary>
        /// This expects FileSelection to be set, and returns just the file-name part of the first
        /// source's Name.
        /// </summary>
        public string GetDefaultMeasurementsFileName() { return Path.GetFileName(FileSelection.GetFirstOrSingle().Name); }

        public Dialogs.ErrorDetails GetUnsupportedMeasurementsError()
        {
            return new Dialogs.ErrorDetails(new RichTextMessage("Support for custom import of the selected reading type is in development.\r\nContact <a href=\"mailto:support@vendor.example\">support@vendor.example</a>, providing an example data file for further information on how to import your data into NormeRex Desktop for analysis.")) { IsInformational = true, HideFixPrompt = true, HideOnlineButton = true };
        }
        protected bool ResolveMISSatelliteAssembly(string scriptFilePath, out string satelliteAssemblyPath)
        {
            satelliteAssemblyPath = null;
            // The script's whole text is read and searched case-insensitively for the marker.
            // Without the marker, no assembly is looked for and the out path stays null.
            if (File.ReadAllText(scriptFilePath).IndexOf("NETImport", StringComparison.OrdinalIgnoreCase) > -1)
            {
                var directoryName = Path.GetDirectoryName(scriptFilePath);
                var className = Path.GetFileName(scriptFilePath);
                var classNameFirstPart = className.Split(' ').First();
                // The assembly name is the script file name up to its first space, so "Reader
                // v2.txt" in C:\s gives C:\s\Reader.dll. The method returns true only if that file
                // exists.
                satelliteAssemblyPath = Path.Combine(directoryName, $"{classNameFirstPart}.dll");
                return File.Exists(satelliteAssemblyPath);
            }
            return false;
        }
    }
}
