/*
 * Holds the row and column where the next X, Y, plus-error and minus-error value of a chart series
 * goes; nothing in this class moves them.
 */
#region namespaces

using Aspose.Cells;
using Aspose.Cells.Charts;

using NormeRex.Data.Xml;
using NormeRex.Data.Persistence;
#endregion

namespace ReportExport
{
    class SeriesCursor
    {
        /// <summary>
        /// Each property is a settable index that callers update themselves.
        /// </summary>
        internal int CurrentSeriesXRow { get; set; }
        internal int CurrentSeriesXColumn { get; set; }
        internal int CurrentSeriesYRow { get; set; }
        internal int CurrentSeriesYColumn { get; set; }
        internal int CurrentSeriesErrorPlusRow { get; set; }
        internal int CurrentSeriesErrorPlusColumn { get; set; }
        internal int CurrentSeriesErrorMinusRow { get; set; }
        internal int CurrentSeriesErrorMinusColumn { get; set; }
    }
}
