/*
 * Builds the ordered column list for a sample table report. GetColumns first gets the table's
 * matrices through GetMatricesForTable. It then turns their transforms' field items into
 * ColumnEntry records, keeping only items the configuration includes in the report. It yields
 * columns in a fixed order: the sample column, First fields, the optional number and position
 * columns, Left fields, each matrix with its Data field, and finally Right fields. The two matrix
 * filters narrow the base class's matrix selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.TransformDataCaching;

namespace Charting
{
    class SampleTableBuilder : SampleTableGenerator2
    {
        private readonly SampleTableReport Report;

        public SampleTableBuilder(IGeneratorContext generatorContext, AnalysisSessionData data,
            SampleTableReport report) : base(generatorContext, data, report, false)
        {
            if (report is null)
                throw new ArgumentNullException(nameof(report));

            Report = report;
        }

        protected override IEnumerable<SampleTableColumnBase> GetColumns()
        {
            var matrices = GetMatricesForTable(Report.FieldData);
            // Materialized once because the entries are scanned by three EnumerateFields passes
            // and one GetTransform call per matrix.
            var allContent = GetContent(matrices).ToArray();

            yield return CreateSampleColumn();

            foreach (var field in EnumerateFields(allContent, SampleTableColumnPosition.First))
                yield return field;

            if (Report.IncludeSampleNumbers)
                yield return CreatePositionColumn1();

            if (Report.IncludePositions)
                yield return CreatePositionColumn3();

            foreach (var field in EnumerateFields(allContent, SampleTableColumnPosition.Left))
                yield return field;

            // Each matrix column is followed by at most one Data-position field for that matrix; a
            // matrix without one gets only its own column.
            foreach (var matrix in matrices)
            {
                yield return CreateMatrixColumn(matrix);

                var content = GetTransform(allContent, matrix.Id);

                if (content == null)
                    continue;

                yield return content;
            }

            foreach (var field in EnumerateFields(allContent, SampleTableColumnPosition.Right))
                yield return field;
        }

        protected override bool IsMatrixIncluded(IMatrixFacade matrix)
        {
            // ExcludeEmpty decides from these report contents whether an empty matrix is dropped;
            // a matrix the base rejects is excluded either way.
            var contents = matrix.GetSettings().ReportContents;

            if (!base.IsMatrixIncluded(matrix))
                return false;

            if (ExcludeEmpty(contents))
                return !IsMatrixEmpty(matrix);

            return true;
        }

        private SampleColumn CreateSampleColumn()
        {
            return new SampleColumn
            {
                Name = "Sample",
                IncludeIcons = Report.IncludeSampleIcons,
                GroupNumbers = Report.SampleGroupNumbers,
            };
        }

        private MatrixColumn CreateMatrixColumn(IMatrixFacade matrix)
        {
            return new MatrixColumn()
            {
                MatrixId = matrix.Id,
                XYData = Report.XYData,
                ScanData = Report.ScanData,
                HasContent = HasContent(matrix),
            };
        }

        private IReadOnlyList<ColumnEntry> GetContent(IReadOnlyList<IMatrixFacade> matrices)
        {
            var entries = CreateEntries(matrices).ToArray();
            // The inner join keeps only entries whose Id matches an included report content item,
            // so unlisted fields never become columns. Results follow the configuration's item
            // order, and an Id matched twice produces two entries.
            return GeneratorContext.GetConfig().EnumerateIncludedReportContentItems()
                .Join(entries, p => p.ItemId, p => p.Id, (x, y) => new ColumnEntry
                {
                    Id = x.ItemId,
                    ColumnPosition = y.ColumnPosition,
                    OutputMatrixId = y.OutputMatrixId,
                    HasContent = y.HasContent,
                }).ToArray();
        }

        private IEnumerable<ColumnEntry> CreateEntries(IReadOnlyList<IMatrixFacade> matrices)
        {
            // An item qualifies only if it is a Field and its transform's first output matrix is
            // one of the table's matrices; a transform with no output gives a null Id and matches
            // nothing.
            return GeneratorContext.GetConfig().EnumerateTransformContentItems<ColumnEntry>(
                (transform, item) => matrices.Any(p => p.Id == transform.Matrices.Output.FirstOrDefault()?.Id)
                    && item.Type == TransformContentItemType.Field,
                (transform, item) =>
                {
                    // Recomputed here; the filter above guarantees a matrix with this Id exists,
                    // so First below cannot throw.
                    var outputMatrixId = transform.Matrices.Output.FirstOrDefault()?.Id;
                    return new ColumnEntry
                    {
                        Id = item.Id,
                        ColumnPosition = item.SampleTableColumnPosition,
                        OutputMatrixId = outputMatrixId,
                        HasContent = HasContent(matrices.First(p => p.Id == outputMatrixId)),
                    };
                });
        }

        private IEnumerable<SampleTableColumnBase> EnumerateFields(IReadOnlyList<ColumnEntry> content, SampleTableColumnPosition position)
        {
            // Lazy: each enumeration creates new column objects for entries at the given position,
            // in entry order.
            return content.Where(p => p.ColumnPosition == position).Select(p => new TransformContentColumn()
            {
                TransformContentId = p.Id,
                HasContent = p.HasContent,
            });
        }

        private PositionColumn CreatePositionColumn1()
        {
            // An empty or null custom caption falls back to the default name.
            return new PositionColumn
            {
                Name = !string.IsNullOrEmpty(Report.SampleNumbersText) ? Report.SampleNumbersText : "Number",
                Type = PositionColumnType.Number,
            };
        }

        private PositionColumn CreatePositionColumn3()
        {
            return new PositionColumn
            {
                Name = !string.IsNullOrEmpty(Report.PositionsText) ? Report.PositionsText : "Positions",
                Type = PositionColumnType.Position,
            };
        }

        protected override bool IsMatrixTypeIncluded(IMatrixFacade matrix)
        {
            // Thumbnail plots are excluded only when IncludeThumbPlots is explicitly specified as
            // false and XY data is shown as thumbnails. Only then does the base result decide;
            // otherwise every matrix type passes. For example, with XYData set to Thumbnail and
            // IncludeThumbPlots explicitly false, a type the base rejects is excluded.
            bool excludeThumbPlots = Report.IncludeThumbPlotsSpecified && !Report.IncludeThumbPlots && Report.XYData == XYDataDisplayType.Thumbnail;
            return base.IsMatrixTypeIncluded(matrix) || !excludeThumbPlots;
        }

        private SampleTableColumnBase GetTransform(IReadOnlyList<ColumnEntry> content, string matrixId)
        {
            // Only the first Data entry for the matrix is used; null when there is none.
            return content.Where(p =>
            {
                return p.ColumnPosition == SampleTableColumnPosition.Data
                    && p.OutputMatrixId == matrixId;
            }).Select(p => new TransformContentColumn()
            {
                TransformContentId = p.Id,
                HasContent = p.HasContent,
            }).FirstOrDefault();
        }

        /// <summary>
        /// Intermediate record linking a transform content item to its column position, output
        /// matrix and whether that matrix has content.
        /// </summary>
        private class ColumnEntry
        {
            public string Id { get; set; }

            public SampleTableColumnPosition ColumnPosition { get; set; }

            public string OutputMatrixId { get; set; }

            public bool HasContent { get; set; }
        }
    }
}
