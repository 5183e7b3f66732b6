/*
 * Builds matrix report tables for one Z container from the matrices assigned to this table,
 * keeping only those that pass HasContent. In the Combined arrangement all matrices share one
 * table, and each cell holds one rep per matrix; otherwise each matrix gets its own table. Each
 * grid takes its width and height from the layout, and each cell's position index is formatted by
 * that matrix's cell evaluator. GeneratePrivate stores ZContainerNum first, because CreateTable,
 * GenerateContent and CreateRep read that shared value. The empty-generation path yields
 * placeholder tables whose ids follow the same scheme.
 */
using NormeRex.Analysis.CellEvaluation;
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.Data.Helpers;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Saam;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Analysis.Core.Generators
{
    public class MatrixTableGenerator : TableGeneratorBase
    {
        private readonly MatrixTableReport _matrixTable;

        public MatrixTableGenerator(IGeneratorContext generatorContext, MatrixTableReport matrixTable)
            :base(generatorContext, matrixTable, false)
        {
            _matrixTable = matrixTable ?? throw new ArgumentNullException(nameof(matrixTable));
        }

        protected override IEnumerable<ITableData> GeneratePrivate(int zContainerNum)
        {
            // Set before anything else because the helpers below read ZContainerNum instead of
            // receiving it as a parameter.
            ZContainerNum = zContainerNum;

            var matrices = GetMatricesForTable(_matrixTable.FieldData).Where(HasContent).ToArray();
            LogTableInfo(matrices);

            // Combined always yields exactly one table, even with no matrices; CreateTable then
            // flags it as empty.
            if (_matrixTable.Arrangement == MatrixTableReportArrangement.Combined)
            {
                var logger = LogSummary("Matrix table generation started");
                var tableData = CreateTable(matrices, logger);

                yield return tableData;
            }
            else
            {
                // Only the first separate table may use the configured report title; later ones
                // are titled with their matrix name.
                var isFirst = true;
                foreach (var matrix in matrices)
                {
                    var logger = LogSummary($"Matrix '{matrix.Name}' table generation started");
                    var tableData = CreateTable(matrix.AsArray(), logger, isFirst);
                    isFirst = false;
                    yield return tableData;
                }
            }
        }

        protected override IEnumerable<ITableData> GenerateEmptyPrivate(int zContainerNum)
        {
            if (_matrixTable.Arrangement == MatrixTableReportArrangement.Combined)
            {
                var tableId = GetReportItemId(zContainerNum);
                var tableData = TableData.CreateEmpty<MatrixTableData>(tableId);
                yield return tableData;
            }
            else
            {
                // Unlike GeneratePrivate, this does not filter by HasContent, so every matrix
                // assigned to the table gets a placeholder id of base id plus matrix id.
                foreach (var matrix in GetMatricesForTable(_matrixTable.FieldData))
                {
                    var tableId = GetReportItemId(zContainerNum) + matrix.Id;
                    var tableData = TableData.CreateEmpty<MatrixTableData>(tableId);
                    yield return tableData;
                }
            }
        }

        private void LogTableInfo(IEnumerable<IMatrixFacade> matrices)
        {
            // Settings go to their own summary logger, before any per-table logger is created.
            ICalculationLoggerBase tableLogger = LogSummary("Matrix Table Settings");
            foreach (var msg in GetTableSettings(matrices))
            {
                tableLogger.Write(msg);
            }
        }

        private IEnumerable<string> GetTableSettings(IEnumerable<IMatrixFacade> matrices)
        {
            yield return $"Arrangement: {_matrixTable.Arrangement}";
            yield return $"Include ThumbPlots: {_matrixTable.IncludeThumbPlots}";

            var ids = matrices.Select(x => x.Name);
            yield return "Included matrices: " + ids.ConvertToCsv();
        }

        private MatrixTableData CreateTable(IReadOnlyList<IMatrixFacade> matrices, ICalculationLoggerBase logger, bool appendMatrixIdToTitle = false)
        {
            var tableData = new MatrixTableData
            {
                Id = GetReportItemId(ZContainerNum),
                Header = new List<int>(),
                SheetName = ReportElementMacrosHelper.ApplyMacros(_matrixTable.SheetName, ZContainerNum)
            };

            ApplyThumbPlotSettings(tableData);

            // With no matrices, the table keeps an empty Header and no rows, and only IsTableEmpty
            // marks it.
            if (!matrices.Any())
            {
                tableData.IsTableEmpty = true;
                return tableData;
            }

            // A single matrix appends its id to the base id (base "T" and matrix "5" give "T5"),
            // matching the ids from GenerateEmptyPrivate; a combined table keeps the bare base id.
            string matrixId = matrices.Count > 1 ? string.Empty : matrices[0].Id;
            tableData.Id = tableData.Id + matrixId;

            var types = matrices.Select(m => m.Type).ToList();
            tableData.TypesInCell = types;
            // Columns are numbered from 1 to the layout width, so a width of 12 gives 1..12, and
            // GenerateContent loops over this count.
            tableData.Header = Enumerable.Range(1, GeneratorContext.GetLayout().Width).ToList();
            // Keys are set only for several matrices and follow the same order as the reps in each
            // cell.
            tableData.Keys = matrices.Count > 1 ? matrices.Select(m => m.GetName(this.ZContainerNum)).ToList() : null;
            tableData.IncludeThumbPlots = _matrixTable.IncludeThumbPlots;

            if (_matrixTable.Arrangement == MatrixTableReportArrangement.Combined)
            {
                tableData.Title = ReportElementMacrosHelper.ApplyMacros(_matrixTable.Title, ZContainerNum);
            }
            else
            {
                // The configured title is used only when the caller asks for it and it is
                // non-blank; otherwise the table takes the matrix name.
                tableData.Title = appendMatrixIdToTitle && !string.IsNullOrWhiteSpace(_matrixTable.Title)
                    ? ReportElementMacrosHelper.ApplyMacros(_matrixTable.Title, ZContainerNum)
                    : matrices[0].GetName(this.ZContainerNum);
            }

            GenerateContent(matrices, tableData, logger);

            logger.Write($"Matrix table generation completed");

            return tableData;
        }

        private void GenerateContent(IReadOnlyList<IMatrixFacade> matrices, MatrixTableData tableData, ICalculationLoggerBase logger)
        {
            var height = GeneratorContext.GetLayout().Height;
            // One evaluator context serves every cell of this table, sharing its logger.
            var evaluatorContext = CreateCellEvaluatorContext(logger);

            for (var row = 0; row < height; row++)
            {
                var matrixRow = CreateRow(row);
                for (var col = 1; col <= tableData.Header.Count; col++)
                {
                    var cell = new Cell();

                    // Row-major index into the layout: with width 12, row 1 and column 3 give 1*12
                    // + 2 = 14.
                    var positionIndex = (row * GeneratorContext.GetLayout().Width) + (col - 1);
                    var reps = CreateReps(evaluatorContext, matrices, positionIndex);

                    cell.Reps.AddRange(reps);
                    matrixRow.Cells.Add(cell);
                }
                tableData.Rows.Add(matrixRow);
            }

            // Colour scales are filled after all rows exist, independent of cell content.
            FillColorScales(matrices, tableData);
        }

        private MatrixTableRow CreateRow(int rowIndex)
        {
            // The row title is built from the 1-based row number.
            var title = PositionHelpers.GetRowStringRepresentation(rowIndex + 1);
            var row = new MatrixTableRow
            {
                Title = title
            };
            return row;
        }

        private IEnumerable<Rep> CreateReps(CellEvaluatorContext evaluatorContext, IReadOnlyList<IMatrixFacade> matrices, int positionIndex)
        {
            foreach (var matrix in matrices)
            {
                var rep = CreateRep(evaluatorContext, positionIndex, matrix);
                // Null results are skipped, so a cell can hold fewer reps than there are matrices.
                if (rep != null)
                {
                    yield return rep;
                }
            }
        }

        private CellEvaluatorContext CreateCellEvaluatorContext(ICalculationLoggerBase logger)
        {
            // XY and scan data are rendered as thumb plots inside table cells.
            return new CellEvaluatorContext(GeneratorContext, logger, XYDataDisplayType.ThumbPlot, ScanDataDisplayType.ThumbPlot);
        }

        private void FillColorScales(IReadOnlyList<IMatrixFacade> matrices, MatrixTableData tableData)
        {
            // A separate table holds one matrix, so the first matrix's scales cover the whole
            // table.
            if (_matrixTable.Arrangement == MatrixTableReportArrangement.Separate)
            {
                tableData.WholeTableColourScales = matrices.First().GetSettings().ReportContents.ColourScales;
            }
            else
            {
                // Keys 0..Count-1 follow the matrix order, which is the order of the reps within
                // each cell.
                tableData.CombinedColorScales = new Dictionary<int, MatrixTransformColourScale>();

                for (int r = 0; r < matrices.Count; r++)
                {
                    tableData.CombinedColorScales.Add(r, matrices[r].GetSettings().ReportContents.ColourScales);
                }
            }
        }

        private Rep CreateRep(CellEvaluatorContext cellEvalContext, int positionIndex, IMatrixFacade matrix)
        {
            var container = GeneratorContext.GetContainers()[ZContainerNum];
            // Each matrix reads the slice at its own ZIndex in the current container.
            var currentSlice = container[matrix.ZIndex];

            // The layout grid can hold more positions than the slice: with 96 grid cells and 90
            // positions, indexes 90..95 get an empty Rep rather than being evaluated.
            if (positionIndex >= currentSlice.NumPositions)
            {
                return new Rep();
            }

            var evaluator = cellEvalContext.GetCellEvaluator(matrix, ZContainerNum);
            return evaluator.FormatPosition(positionIndex);
        }

        /// <summary>
        /// Matrix types the base excludes are still accepted when thumb plots are enabled for this
        /// table.
        /// </summary>
        protected override bool IsMatrixTypeIncluded(IMatrixFacade matrix)
        {
            if (base.IsMatrixTypeIncluded(matrix))
            {
                return true;
            }

            return _matrixTable.IncludeThumbPlots;
        }

        protected override bool IsMatrixIncluded(IMatrixFacade matrix)
        {
            var reportContents = matrix.GetSettings().ReportContents;

            // An explicit opt-out in the matrix settings overrides any table id list.
            if (reportContents.IncludeInMatrixTablesSpecified && !reportContents.IncludeInMatrixTables)
            {
                return false;
            }
            
            // Otherwise the matrix is included only when this table's Id appears in its
            // comma-separated MatrixTableIds.
            return CsvContains(reportContents.MatrixTableIds, Id);
        }
    }
}
