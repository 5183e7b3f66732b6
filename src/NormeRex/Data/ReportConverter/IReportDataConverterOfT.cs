using System.Collections.Generic;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace NormeRex.Data.ReportConverter {
    /// <summary>
    /// Converter for one report data type; ReportConverter looks converters up by this interface
    /// closed over the runtime type of each item.
    /// </summary>
    public interface IReportDataConverter<in T> : IReportDataConverter where T : ITableData {
        IEnumerable<BaseReportElement> Convert(T data);
    }
}
