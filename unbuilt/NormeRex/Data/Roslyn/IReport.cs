/*
 * Gives a report as XML text and as an object, and creates, appends or inserts report items.
 */
using NormeRex.PlugIns.Scripts.ReportModels;

namespace NormeRex.Data.Roslyn {
    public interface IReport {
        string Xml { get; set; }

        NormeRex.Data.Xml.Report Report { get; }

        /// <summary>
        /// T needs a parameterless constructor; id and sheet name default to null.
        /// </summary>
        T CreateItem<T>(string id = null, string sheetName = null) where T : ReportItemBase, new();
        void AppendItem(ReportItemBase item);
        void InsertItem(ReportItemBase item, int position);
    }
}
