using System.Collections.Generic;
using System.Xml;

namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// A loaded report definition file: the document and the worksheets built from it.
    /// </summary>
    public class FileStructureInfo
    {
        public FileStructureInfo(string fileName, XmlDocument xmlDocument)
        {
            FileName = fileName;
            XmlDocument = xmlDocument;
            Sheets = new List<WorksheetInfo>();
        }

        public string FileName { get; private set; }

        public XmlDocument XmlDocument { get; private set; }

        public List<WorksheetInfo> Sheets { get; private set; }

        /// <summary>
        /// The worksheet of the given name, or null when there is none.
        /// </summary>
        public WorksheetInfo this[string worksheetName]
        {
            get { return Sheets.Find(sheet => sheet.WorksheetName == worksheetName); }
        }
    }
}
