/*
 * Static helpers turn one report cell into a TableCellRep: a styled text cell, a thumb-plot cell
 * or a heatmap cell. Each wraps the cell value as a one-element text array and maps IsStrikeout to
 * strikethrough or flagged state.
 */
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using Unity;

namespace NormeRex.Data.ReportConverter
{
    public abstract class TableConverterBase<T>:ReportDataConverterBase<T> where T:ITableData
    {
        public TableConverterBase(IUnityContainer container) : base(container)
        {
        }
        
        /// <summary>
        /// The cell's own StockImage wins over stockImageType. customBackColor replaces the back
        /// colour only when the cell already has a non-blank one: cell "Red" with custom "Blue"
        /// gives "Blue", while cell null with custom "Blue" stays null.
        /// </summary>
        internal static TableCellRep CreateRep(Report.Rep cell, StockImageType? stockImageType, string customBackColor, bool formatAsText=false)
        {
            var stockImage = cell.StockImage ?? stockImageType;
            var r = new TableCellRep
            {
                Text = new[] {cell.Value},
                Strikethrough = cell.IsStrikeout,
                BackColour = 
                    !string.IsNullOrWhiteSpace(cell.Style?.BackColor) && !string.IsNullOrWhiteSpace(customBackColor)
                        ? customBackColor
                        : cell.Style?.BackColor,
                ForeColour = cell.Style?.ForeColor,
                StockImageIcon = stockImage ?? default(StockImageType),
                StockImageIconSpecified = stockImage!=null,
                FormatAsTextSpecified = formatAsText,
                FormatAsText = formatAsText
            };
            return r;
        }


        internal static TableCellRep CreateThumbPlotRep(Report.Rep cell)
        {
           
            var r = new TableCellRep
            {
                ThumbPlot = new ThumbPlot
                {
                    Text = new[] {cell.Value},
                    Flagged = cell.IsStrikeout,
                    FlaggedSpecified = cell.IsStrikeout
                }
            };
            return r;
        }

        /// <summary>
        /// PositionWidth is required, and a null value throws ArgumentNullException while the
        /// object is built. FlaggedSpecified is true only when the cell is struck out.
        /// </summary>
        internal static TableCellRep CreateHeatmapRep(Report.Rep cell)
        {
            var r = new TableCellRep
            {
                Heatmap = new Heatmap()
                {
                    Text = new[] {cell.Value},
                    Flagged = cell.IsStrikeout,
                    FlaggedSpecified = cell.IsStrikeout,
                    PositionWidth = cell.PositionWidth ?? throw new System.ArgumentNullException(nameof(cell.PositionWidth)),
                    PositionWidthSpecified = true
                }
            };
            return r;
        }
    }
}
