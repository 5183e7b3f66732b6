/*
 * Builds a report group table from thumb-plot table data, leaving the table-specific parts to
 * subclasses. BuildTable first makes a GroupTable with shared defaults taken from TableData, lets
 * the subclass adjust it through ConfigureGroupTable, and then fills the header and rows from the
 * abstract factories. The protected helpers turn a single Rep into a text, thumb-plot or heat-map
 * cell for use inside CreateRows.
 */
using System;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace ReportBuilders;

internal abstract class GroupTableBuilder<TTableData> where TTableData: ThumbPlotTableData
{
    /// <summary>
    /// Assigned once in the constructor and guaranteed non-null from then on, so subclasses can
    /// read TableData without checks.
    /// </summary>
    private readonly TTableData _tableData;

    protected abstract void ConfigureGroupTable(GroupTable grouppedTable);

    protected abstract TableHeader CreateHeader();

    protected abstract TableRow[] CreateRows();

    protected GroupTableBuilder(TTableData tableData)
    {
        if (tableData == null)
        {
            throw new ArgumentNullException(nameof(tableData));
        }

        _tableData = tableData;
    }

    protected TTableData TableData => _tableData;

    /// <summary>
    /// Header and rows are assigned after ConfigureGroupTable has run, so any Header or Row a
    /// subclass sets there is overwritten.
    /// </summary>
    public GroupTable BuildTable()
    {
        var table = CreateGroupTable();
        table.Header = CreateHeader();
        table.Row = CreateRows();
        return table;
    }

    private GroupTable CreateGroupTable()
    {
        // Each optional numeric setting follows one pattern: a null source value becomes 0 with
        // its Specified flag false, so the placeholder 0 is marked as absent. Auto-scale modes
        // instead fall back to Row for X and Report for Y and Z.
        var table = new GroupTable
        {
            Id = TableData.Id,
            AutoFitColumns = true,
            SheetName = TableData.SheetName,
            GroupSeparatorStyle = LineStyle.Dotted,
            GroupSeparatorStyleSpecified = true,

            ThumbPlotWidth = TableData.ThumbPlotWidth ?? 0,
            ThumbPlotWidthSpecified = TableData.ThumbPlotWidth.HasValue,
            ThumbPlotHeight = TableData.ThumbPlotHeight ?? 0,
            ThumbPlotHeightSpecified = TableData.ThumbPlotHeight.HasValue,
            ThumbAutoScaleMaxX = (TableData.ThumbAutoScaleMaxX ?? ThumbAutoScale.Row),
            ThumbAutoScaleMaxXSpecified = true,
            ThumbAutoScaleMaxY = (TableData.ThumbAutoScaleMaxY ?? ThumbAutoScale.Report),
            ThumbAutoScaleMaxYSpecified = true,
            ThumbAutoScaleMaxZ = (TableData.ThumbAutoScaleMaxZ ?? ThumbAutoScale.Report),
            ThumbAutoScaleMinX = (TableData.ThumbAutoScaleMinX ?? ThumbAutoScale.Row),
            ThumbAutoScaleMinXSpecified = true,
            ThumbAutoScaleMinY = (TableData.ThumbAutoScaleMinY ?? ThumbAutoScale.Report),
            ThumbAutoScaleMinYSpecified = true,
            ThumbAutoScaleMinZ = (TableData.ThumbAutoScaleMinZ ?? ThumbAutoScale.Report),
            ThumbScaleMinX = TableData.ThumbScaleMinX ?? 0,
            ThumbScaleMinXSpecified = TableData.ThumbScaleMinX.HasValue,
            ThumbScaleMinY = TableData.ThumbScaleMinY ?? 0,
            ThumbScaleMinYSpecified = TableData.ThumbScaleMinY.HasValue,
            ThumbScaleMinZ = TableData.ThumbScaleMinZ ?? 0,
            ThumbScaleMinZSpecified = TableData.ThumbScaleMinZ.HasValue,
            ThumbScaleMaxX = TableData.ThumbScaleMaxX ?? 0,
            ThumbScaleMaxXSpecified = TableData.ThumbScaleMaxX.HasValue,
            ThumbScaleMaxY = TableData.ThumbScaleMaxY ?? 0,
            ThumbScaleMaxYSpecified = TableData.ThumbScaleMaxY.HasValue,
            ThumbScaleMaxZ = TableData.ThumbScaleMaxZ ?? 0,
            ThumbScaleMaxZSpecified = TableData.ThumbScaleMaxZ.HasValue

        };

        // Runs after all defaults are set, so a subclass can override any of them.
        ConfigureGroupTable(table);
        return table;
    }

    protected TableCellRep CreateTextCell(NormeRex.Data.Report.Rep rep, StockImageType? stockImage
        , string backColour, bool formatAsText = false)
    {
        // The Rep's own stock image wins over the caller's; for example, a null Rep image with a
        // stockImage argument of some value uses that argument, and if both are null the icon is
        // flagged unspecified.
        var icon = rep.StockImage ?? stockImage;
        // The caller's backColour replaces the Rep colour only when both are non-blank. For
        // example, "Red" with "Yellow" gives "Yellow", while a null Rep colour with "Yellow" stays
        // null. FormatAsText is marked specified only when it is true.
        return new TableCellRep
        {
            Text = new[] { rep.Value },
            Strikethrough = rep.IsStrikeout,
            ForeColour = rep.Style?.ForeColor,
            BackColour = String.IsNullOrWhiteSpace(rep.Style?.BackColor) || String.IsNullOrWhiteSpace(backColour)
                                 ? rep.Style?.BackColor
                                 : backColour,
            StockImageIcon = icon.GetValueOrDefault(),
            StockImageIconSpecified = icon.HasValue,

            FormatAsTextSpecified = formatAsText,
            FormatAsText = formatAsText
        };
    }

    /// <summary>
    /// Create table cell with <see cref="TableCellRep.ThumbPlot"/>.
    /// </summary>
    /// <param name="rep"><seealso cref="Rep"/> with thumb plot data.</param>
    /// <returns><seealso cref="TableCellRep"/>with <seealso cref="TableCellRep.ThumbPlot"/>.</returns>
    protected TableCellRep CreateThumbPlotCell(NormeRex.Data.Report.Rep rep)
    {
        // FlaggedSpecified mirrors Flagged, so an unflagged plot leaves the flag unspecified
        // rather than writing false.
        return new TableCellRep
        {
            ThumbPlot = new ThumbPlot
            {
                Text = new[] { rep.Value },
                Flagged = rep.IsStrikeout,
                FlaggedSpecified = rep.IsStrikeout
            }
        };
    }


    /// <summary>
    /// Create table cell with <see cref="TableCellRep.Heatmap"/>.
    /// </summary>
    /// <param name="rep"><seealso cref="Rep"/> with heat map data.</param>
    /// <returns><seealso cref="TableCellRep"/>with <seealso cref="TableCellRep.Heatmap"/>.</returns>
    protected TableCellRep CreateHeatmapCell(NormeRex.Data.Report.Rep rep)
    {
        // A heat-map cell needs a position width, so a Rep without one makes this throw
        // ArgumentNullException instead of producing a cell.
        return new TableCellRep
        {
            Heatmap = new Heatmap
            {
                Text = new[] { rep.Value },
                Flagged = rep.IsStrikeout,
                FlaggedSpecified = rep.IsStrikeout,
                PositionWidth = rep.PositionWidth ?? throw new ArgumentNullException(nameof(rep.PositionWidth)),
                PositionWidthSpecified = true
            }
        };
    }
}
