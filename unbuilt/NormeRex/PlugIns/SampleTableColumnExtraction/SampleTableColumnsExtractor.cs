/*
 * Builds, for each sample-table report in the transform analysis, the ordered list of columns that
 * table shows. Each list starts with fixed columns (sample, then optional number and positions),
 * followed by the matrix columns that pass the field-emptiness, per-table inclusion and thumb-plot
 * checks. Field and XY matrices are ordered by the report's field-data position. User-transform
 * output columns are then inserted at positions chosen by their declared column position. Finally
 * every column is numbered in order, and visually excluded or value-less columns are removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Tables;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.SampleTableColumnExtraction
{
    public class SampleTableColumnsExtractor
    {
        /// <summary>
        /// The field containers may be null here; they are only needed when a non-data field matrix
        /// is checked for emptiness, and the null check happens there.
        /// </summary>
        public SampleTableColumnsExtractor(IMatrixCollection matrixCollection, FieldContainers fieldContainers, MatrixTransformAnalysis matrixTransformAnalysis)
        {
            MatrixCollection = matrixCollection ?? throw new ArgumentNullException(nameof(matrixCollection));
            FieldContainers = fieldContainers;
            Mta = matrixTransformAnalysis ?? throw new ArgumentNullException(nameof(matrixTransformAnalysis));
        }

        private IMatrixCollection MatrixCollection { get; }
        private FieldContainers FieldContainers { get; }
        private MatrixTransformAnalysis Mta { get; }

        public SampleTableColumnsMap GetColumns()
        {
            var map = new SampleTableColumnsMap();
            // A missing report or item list yields an empty map instead of throwing.
            var sampleTables = Mta.Report?.Items?.OfType<SampleTableReport>()
                ?? Array.Empty<SampleTableReport>();

            var forEach = sampleTables.OfType<SampleTableReport>();
            foreach (var item in forEach)
            {
                map[item.Id] = GetColumns(item);
            }
            return map;
        }

        /// <summary>
        /// Order matters: transform columns are placed relative to matrix columns already in the
        /// list, and numbering runs before removal, so the surviving columns keep the numbers they
        /// had in the full list.
        /// </summary>
        private IReadOnlyList<SampleTableColumn> GetColumns(SampleTableReport item)
        {
            if (!item.Include)
            {
                return Array.Empty<SampleTableColumn>();
            }
            var result = new List<SampleTableColumn>();
            result.AddRange(GetFixedColumns(item));
            var matricesData = GetMatricesData(item).ToArray();
            matricesData = GetInGroupOrder(matricesData, item);
            result.AddRange(matricesData);
            EnumerateColumnsForTransforms(item, result);
            SetColumnsNumbers(result);
            RemoveColumnsWithNoData(result);
            return result;
        }

        private static void SetColumnsNumbers(IEnumerable<SampleTableColumn> result)
        {
            var count = 0;
            foreach (var col in result)
            {
                col.Value = (++count).ToString();
            }
        }

        private void RemoveColumnsWithNoData(List<SampleTableColumn> result)
        {
            result.RemoveAll((x) => String.IsNullOrEmpty(x.Value) || (x as MatrixColumn)?.IsVisuallyExcluded == true);
        }

        /// <summary>
        /// Union keeps the first-seen order of each part. For example, [xy1, f1, xy2] with
        /// FieldData none becomes [f1, xy1, xy2]; with any other setting it becomes [xy1, xy2, f1].
        /// </summary>
        private static MatrixColumn[] GetInGroupOrder(MatrixColumn[] md, SampleTableReport c)
        {
            var fieldData = md.Where(x => x.MatrixKind == MatrixType.Field).ToArray();
            if (fieldData.Any())
            {
                var xyData = md.Where(x => x.MatrixKind != MatrixType.Field).ToArray();
                md = (c.FieldData == FieldDataRelativePosition.none)
                     ? fieldData.Union(xyData).ToArray()
                     : xyData.Union(fieldData).ToArray();
            }
            return md;
        }

        private IEnumerable<SampleTableColumn> GetFixedColumns(SampleTableReport c)
        {
            // The sample column is always first, which is why transformed columns are later
            // inserted at index 1.
            yield return GetSampleColumn();
            if (c.IncludeSampleNumbers)
            {
                yield return GetNumberColumn(c);
            }
            if (c.IncludePositions)
            {
                yield return GetPositionsColumn(c);
            }
        }

        private static SampleTableColumn GetSampleColumn()
        {
            return new SampleTableColumn("Sample", "Sample");
        }

        private static SampleTableColumn GetNumberColumn(SampleTableReport c)
        {
            // An empty or null custom caption falls back to the default title; the key stays
            // fixed.
            string title = String.IsNullOrEmpty(c.SampleNumbersText) ? "Number" : c.SampleNumbersText;
            return new SampleTableColumn("Number", title);
        }

        private static SampleTableColumn GetPositionsColumn(SampleTableReport c)
        {
            string title = String.IsNullOrEmpty(c.PositionsText) ? "Positions" : c.PositionsText;
            return new SampleTableColumn("Positions", title);
        }

        private void EnumerateColumnsForTransforms(SampleTableReport c, List<SampleTableColumn> result)
        {
            var columns = GetTransformedColumns(c.Id).ToArray();
            AddTransformed(columns, result);
            AddAdjusted(columns, result);
            AddStatistics(columns, result);
            AddStatisticsHyphenRow(columns, result);
        }

        /// <summary>
        /// Inserting at index 1 places transformed columns directly after the sample column, ahead
        /// of the number and positions columns, keeping their own relative order.
        /// </summary>
        private void AddTransformed(IReadOnlyList<ReportContentColumn> columns, List<SampleTableColumn> result)
        {
            int index = 1;
            AddColumns(index, columns.Where(x => x.ReportContentPosition == SampleTableColumnPosition.transformed), result);
        }

        private void AddAdjusted(IReadOnlyList<ReportContentColumn> columns, List<SampleTableColumn> result)
        {
            // Adjusted columns go just before the first column displayed as "Transform", or are
            // appended when no such column exists.
            int index = result.FindIndex(c => c.DisplayName.Equals("Transform"));
            AddColumns(index == -1 ? result.Count : index,
                       columns.Where(x => x.ReportContentPosition == SampleTableColumnPosition.adjusted), result);
        }

        private void AddStatistics(IReadOnlyList<ReportContentColumn> columns, List<SampleTableColumn> result)
        {
            result.AddRange(columns.Where(x => x.ReportContentPosition == SampleTableColumnPosition.statistics));
        }

        private void AddStatisticsHyphenRow(IReadOnlyList<ReportContentColumn> columns, List<SampleTableColumn> result)
        {
            foreach (var column in columns.Where(x => x.ReportContentPosition == SampleTableColumnPosition.statisticsHyphen))
            {
                // The column goes directly after the first column whose display name matches its
                // matrix name, ignoring case. When there is no match, FindIndex gives -1, so the
                // index becomes 0 and the column is inserted at the very start.
                var index = result.FindIndex(c => c.DisplayName.Equals(column.MatrixName, StringComparison.CurrentCultureIgnoreCase)) + 1;
                result.Insert(index, column);
            }
        }

        /// <summary>
        /// Incrementing the index after each insert keeps the inserted columns in their source
        /// order instead of reversing them.
        /// </summary>
        private void AddColumns(int index, IEnumerable<SampleTableColumn> columns, List<SampleTableColumn> result)
        {
            foreach (var column in columns)
            {
                result.Insert(index, column);
                index++;
            }
        }

        private MatrixColumn GetMatrixData(IMatrixFacade c)
        {
            bool isUniformTime = IsTimeUniform(c.Type);
            return new MatrixColumn(c, isUniformTime);
        }

        private bool IsTimeUniform(MatrixType type)
        {
            // Kinetic and scan matrices are flagged as having a uniform time axis when their
            // column is built.
            return type.IsKinetic() || type == MatrixType.Scan;
        }

        private IEnumerable<MatrixColumn> GetMatricesData(SampleTableReport c)
        {
            // The field index counts only field matrices, because the increment sits behind the
            // short-circuiting kind check. It counts skipped ones too, so it tracks the field's
            // position in the collection.
            int fieldIndex = 0;
            foreach (var column in GetAllMatricesData())
            {
                if ((column.MatrixKind == MatrixType.Field && Skip(column, fieldIndex++))
                    || !IncludeInTable(column.MatrixFacade.GetSettings(), c.Id))
                {
                    continue;
                }
                if (IsShownAsThumbPlot(c, column))
                {
                    continue;
                }
                yield return column;
            }
        }

        private bool IsShownAsThumbPlot(SampleTableReport c, MatrixColumn column)
        {
            // The flag and its Specified companion differ only when exactly one of them is true;
            // only then can a kinetic or scan matrix be moved to a thumb plot.
            bool thumbPlotsMatch = c.IncludeThumbPlots == c.IncludeThumbPlotsSpecified;
            if (column.MatrixKind.IsKinetic())
            {
                return !thumbPlotsMatch && c.XYData == XYDataDisplayType.plot;
            }
            if (column.MatrixKind == MatrixType.Scan)
            {
                return !thumbPlotsMatch && c.ScanData == ScanDataDisplayType.plot;
            }
            return false;
        }

        private IEnumerable<MatrixColumn> GetAllMatricesData()
        {
            return MatrixCollection.Select(GetMatrixData);
        }

        private IEnumerable<ReportContentColumn> GetTransformedColumns(string id)
        {
            // The method is lazy, so these checks run when the caller materialises the sequence.
            // With no transforms or no transform-content reports, nothing is yielded.
            if (Mta?.Transforms?.Transform == null) yield break;
            var tcr = Mta.Report.Items.OfType<TransformContentReport>().ToList();
            if (!tcr.Any()) yield break;
            // Only user transforms that have an XYData report-content item become candidate
            // columns.
            var trv = Mta.Transforms.Transform.Where(IncludeInSampleTable).Select(CreateColumn).ToList();
            foreach (var v in trv)
            {
                // A candidate is kept if any transform-content report includes it visually for
                // this table.
                TransformContentReport cr = tcr.FirstOrDefault(x => IncludeVisually(x, v, id));
                if (cr == null) continue;
                yield return v;
            }
        }

        private bool IncludeVisually(TransformContentReport c, ReportContentColumn col, string reportId)
        {
            if (c?.Content != null)
            {
                if (IncludeInTable(col.MatrixFacade.GetSettings(), reportId))
                {
                    // The report's own Include flag decides only after its content lists this item
                    // as included and the output matrix is allowed in this table.
                    if (c.Content.Any(x => (x.ItemId == col.ReportContentId) && (x.Include)))
                    {
                        return c.Include;
                    }
                }
            }
            return false;
        }

        private ReportContentColumn CreateColumn(Transform m)
        {
            // The column is tied to the transform's first output matrix and takes its caption, id
            // and position from the first report-content item, which need not be the XYData item.
            return new ReportContentColumn(MatrixCollection[m.Matrices.Output[0].Id],
                m.ReportContent.Item[0].Name,
                m.ReportContent.Item[0].Id,
                m.ReportContent.Item[0].SampleTableColumnPosition);
        }

        private bool IncludeInSampleTable(Transform t)
        {
            return (t.ClassName == ClassName.TransformUser) && (t.ReportContent?.Item?.Any(x => x.Type == TransformContentItemType.XYData) == true);
        }

        private bool Skip(MatrixColumn matrixData, int sampleIndex)
        {
            // Data fields are never skipped. Other field kinds are skipped only when
            // ExcludeIfEmpty equals its Specified flag and the container at this field index is
            // empty.
            if (matrixData.FieldKind == MatrixFieldType.Data)
                return false;
            var reportContents = matrixData.MatrixFacade.GetSettings().ReportContents;
            if (reportContents.ExcludeIfEmpty == reportContents.ExcludeIfEmptySpecified)
            {
                return IsMatrixEmptyAtIndex(sampleIndex);
            }
            return false;
        }

        private bool IsMatrixEmptyAtIndex(int sampleIndex)
        {
            return (FieldContainers ?? throw new ArgumentNullException(nameof(FieldContainers))).IsMatrixEmpty(sampleIndex);
        }

        private bool IncludeInTable(MatrixSettings matrix, string id)
        {
            if (matrix == null)
                throw new ArgumentNullException(nameof(matrix));
            // Inclusion applies when the flag is true or was never specified. Then a null id list
            // means every table, so null gives true. Otherwise the table id must appear in the
            // list; for example, ids ["a"] with id "b" gives false.
            if (matrix.ReportContents.IncludeInSampleTables || !matrix.ReportContents.IncludeInSampleTablesSpecified)
            {
                return matrix.ReportContents.SampleTableIds?.Contains(id) != false;
            }
            return false;
        }
    }
}
