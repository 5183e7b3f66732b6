/*
 * Builds a vertical group table from MatrixTableData. It makes a header with a blank corner cell
 * and then one cell per header value, one row per matrix row, and an optional "Key:" footer row.
 * Each row starts with a title cell, then holds one cell per data cell. Each data cell holds one
 * rep per entry in TypesInCell, and the rep's kind depends on the matrix type. Colour scales are
 * set for the whole table and, optionally, per index.
 */
using System.Linq;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace ReportBuilders {
internal class MatrixTableConverter : GroupTableBuilder<MatrixTableData> {
public MatrixTableConverter(MatrixTableData tableData) : base(tableData) {

}

protected override void ConfigureGroupTable(GroupTable table) {
table.RepOrientation = RepOrientation.Vertical;
table.RepOrientationSpecified = true;

table.ColourScales = (ColourScales)TableData.WholeTableColourScales;
// When the whole-table scale is None the flag stays false, so no scale is written.
table.ColourScalesSpecified = TableData.WholeTableColourScales != MatrixTransformColourScale.None;

var repSettings = TableData.CombinedColorScales?.Select(pair => new TableRepSettingsRep() {
Index = pair.Key,
ColourScales = (ColourScales)pair.Value,
}).ToArray();
if (repSettings != null) {
// Per-index settings are attached only if at least one of them is not None.
var anySettings = repSettings.Any(setting => setting.ColourScales != ColourScales.None);
if (anySettings) {
table.RepSettings = repSettings;
}
}
}

protected override TableHeader CreateHeader() {
// The blank first cell sits above the row title column, so the header values line up with the data
// cells.
var children = new[] {
new TableHeaderCell()
}.Concat(CreateHeaderCells());

return new TableHeader() {
Col = children.ToArray(),
};
}

private TableHeaderCell[] CreateHeaderCells() {
return TableData.Header
.Select(header => new TableHeaderCell() {
Value = header.ToString()
})
.ToArray();
}

protected override TableRow[] CreateRows() {
var r1 = TableData.Rows
.Select(CreateRow)
.ToList();
var footer = CreateKeyRow();
if (footer != null) {
r1.Add(footer);
}
return r1.ToArray();
}

private TableRow CreateRow(MatrixTableRow row) {
var cells = new System.Collections.Generic.List<TableCell>();
cells.Add(new TableCell() {
Text = new[] {
row.Title
},
});

row.Cells.ForEach(cell => {
cells.Add(CreateCell(cell));
});
return new TableRow() {
Col = cells.ToArray(),
};
}

private TableCell CreateCell(Cell cell) {
var tableCell = new TableCell() {
Rep = TableData.TypesInCell.Select((type, index) => CreateCellRep(TableData.TypesInCell[index], cell.Reps[index])).ToArray(),
};
return tableCell;
}

private TableCellRep CreateCellRep(MatrixType type, Rep rep) {
StockImageType? stockImageType = default;
switch (type) {
case MatrixType.Field:
case MatrixType.Endpoint:

StockImageTypeReset.ResetStockImageType(ref stockImageType);

var preview = rep;

return CreateTextCell(preview, stockImageType, null,

type == MatrixType.Field

);

case MatrixType.Kinetics:
case MatrixType.Spectral:
case MatrixType.ZFocusScan:
// An empty rep still fills the slot, which keeps every cell's rep count equal to the number of
// types.
if (!TableData.IncludeThumbPlots) {
return new TableCellRep();
}
return CreateThumbPlotCell(rep);
case MatrixType.Scan:
if (!TableData.IncludeThumbPlots) {
return new TableCellRep();
}
return CreateHeatmapCell(rep);
default:
throw new System.ArgumentOutOfRangeException();
}
}

private TableRow CreateKeyRow() {
if (TableData.Keys == null || !TableData.Keys.Any()) {
return null;
}

var row = new System.Collections.Generic.List<TableCell>() {
new TableCell() {
Text = new[] {
"Key:"
}
},
CreateKeyCell()
};

// Add empty cells to the right of the first one.
var nextIndex = row.Count;
// With Header.Count 3 and two cells already present, index runs 0 to 1 and adds two merged cells.
// That gives four columns, matching the header.
for (var index = 0; index <= TableData.Header.Count - nextIndex; index++) {
row.Add(new TableCell() {
MergeLeft = true,
MergeLeftSpecified = true
});
}

return new TableRow() {
Col = row.ToArray(),
};
}

private TableCell CreateKeyCell() {
var row = new TableCell();
// A single key becomes plain text; several keys become one rep each.
if (TableData.Keys.Count == 1) {
row.Text = new[] {
TableData.Keys[0]
};
}
else {
row.Rep = TableData.Keys.Select(key => new TableCellRep() {
Text = new[] {
key
}
}).ToArray();
}

return row;
}
}
}
