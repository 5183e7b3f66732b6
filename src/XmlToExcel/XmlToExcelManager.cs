using Charting;
using XmlToExcel.ObjectModel;

namespace XmlToExcel
{
    /// <summary>
    /// Converts a report XML file into a workbook (or its HTML/text forms) in one call.
    /// </summary>
    public static class XmlToExcelManager
    {
        /// <summary>
        /// Reads and validates the report XML, lays its elements out on their worksheets and saves
        /// the workbook to <paramref name="outputFileName"/>. Errors (a missing file, a document
        /// that fails the schemas, an element that cannot be converted) are thrown to the caller.
        /// </summary>
        public static XmlToExcelOperationResult Convert(string xmlFileName, string outputFileName, FileSaveFormat saveFormat)
        {
            FileStructureInfo fileStructure = new XmlFileLoader().LoadFileStructure(xmlFileName);
            new WorkbookExporter().SaveWorkbook(fileStructure, outputFileName, saveFormat);
            return XmlToExcelOperationResult.Success;
        }
    }
}
