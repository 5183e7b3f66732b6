using Unity;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace NormeRex.Data.ReportConverter
{
    /// <summary>
    /// This is the base for table converters; its header columns auto-fit their width.
    /// </summary>
    public abstract class DataProcessingTableConverterBase<T> : ReportDataConverterBase<T> where T : ITableData
    {
        protected DataProcessingTableConverterBase(IUnityContainer container) : base(container)
        {
        }

        protected TableHeaderCell CreateTableHeaderCol(string value)
        {
            return new TableHeaderCell
            {
                Value = value,
                AutoFit = true,
                AutoFitSpecified = true
            };
        }

        /// <summary>
        /// Id of an element linked to a table, such as its title: the table id followed by the
        /// suffix, so table "T1" and "Title" give "T1Title".
        /// </summary>
        protected static string GenerateLinkIDFromTableID(string tableId, string suffix)
        {
            return tableId + suffix;
        }
    }
}
