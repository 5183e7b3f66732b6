using NormeRex.Data.Xml;
using NormeRex.PlugIns.Scripts.ReportModels;
using ReportItemBase = NormeRex.PlugIns.Scripts.ReportModels.ReportItemBase;

namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Interface that represents a ReportWrapper
    /// </summary>
    public interface IReport
    {
        /// <summary>
        /// Gets or sets the default Xml namespace required to interact with the report.
        /// </summary>
        string XmlDefaultNamespace { get; set; }

        /// <summary>
        /// Converts from and to xml.
        /// </summary>
        string Xml { get; set; }

        /// <summary>
        /// Gets the wrapped report, this is usually the report that is going to be rendered.
        /// </summary>
        Report Report { get; }

        /// <summary>
        /// Creates an item that is initializied with specific properties.
        /// </summary>
        /// <param name="id">The id for the element.</param>
        /// <param name="sheetName">The excel sheet name to apply to this element.</param>
        /// <typeparam name="T">Anything that derives from report item.</typeparam>
        /// <returns>The initialized item.</returns>
        T CreateItem<T>(string id = null, string sheetName = null) where T : ReportItemBase, new();

        /// <summary>
        /// Append an item to the end of the report.
        /// </summary>
        /// <param name="item">The item to append.</param>
        void AppendItem( ReportItemBase item );

        /// <summary>
        /// Insert an item into the report.
        /// </summary>
        /// <param name="item">The item to insert.</param>
        /// <param name="position">The zero based position to place the item.</param>
        void InsertItem( ReportItemBase item, int position );

        /// <summary>
        /// Append an xml element to the end of the report.
        /// </summary>
        /// <param name="xml">The xml element to add.</param>
        void AppendXml( string xml );

        /// <summary>
        /// Insert an xml element to the report at the specified position
        /// </summary>
        /// <param name="xml">The xml to insert.</param>
        /// <param name="position">The zero based position to place the item.</param>
        void InsertXml( string xml, int position );
    }
}
