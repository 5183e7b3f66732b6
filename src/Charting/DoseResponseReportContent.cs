/*
 * Builds the per-sample table of a dose-response report for one z-container. Headers come from the
 * first successful curve fit in the whole session: one column per fit parameter, an R² column when
 * that fit has one, and a Result column that is always added and carries the chart axis units. One
 * row is built for each transform data item in the matching z-container, keyed by its first
 * sample. A row holds parameter and R² values when its fit has parameters, and the calculated
 * value when it is not NaN. Rows shorter than the header list are then padded with empty cells so
 * their columns line up.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.CurveFits.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.TransformDataCaching;

namespace Charting
{
    internal partial class DoseResponseReportContent : IReportContentGenerator
    {
        #region Fields/Constants

        /// <summary>
        /// Used only as the visible text of the result header; the column id for results is
        /// ColumnIdIncludeResult.
        /// </summary>
        private const string ColumnIdResult               = "Result";
        /// <summary>
        /// Coefficient ids are this prefix plus "_" plus the parameter name, built the same way for
        /// headers and cells so that padding can match them by id.
        /// </summary>
        private const string ColumnIdIncludeCoefficients  = "IncludeCoefficients";
        private const string ColumnIdIncludeR2            = "IncludeR2";
        private const string ColumnIdIncludeResult        = "IncludeResult";

        // ============================================================================
        // Field(s)
        // ============================================================================

        private readonly TransformReportGenerator<DoseResponseCurvesSettings> _context;
        private readonly ChartAxisTypeSettings _chartAxisData;
        /// <summary>
        /// Only transform data whose ZContainerIndex equals this value is turned into rows.
        /// </summary>
        private readonly int _zContainerIndex;

        #endregion

        public DoseResponseReportContent(TransformReportGenerator<DoseResponseCurvesSettings> context,
                                         ChartAxisTypeSettings chartAxisData,
                                         int zContainerIndex)
        {
            // Both references are required because every table build reads the settings, session
            // data and axis units through them.
            _context = context ?? throw new System.ArgumentNullException(nameof(context));

            _chartAxisData = chartAxisData ?? throw new System.ArgumentNullException(nameof(chartAxisData));

            _zContainerIndex = zContainerIndex;
        }

        // ============================================================================
        // Properties
        // ============================================================================

        private TransformReportGenerator<DoseResponseCurvesSettings> Context => _context;

        private ChartAxisTypeSettings ChartAxisData => _chartAxisData;

        private int ZContainerIndex => _zContainerIndex;

        #region IReportContentGenerator methods

        /// <summary>
        /// Yields exactly one item, the sample table, which is built lazily when the sequence is
        /// enumerated.
        /// </summary>
        public IEnumerable<IReportContent> GenerateReportContents(ICalculationLoggerBase calculationLog,
                                                                  TransformContentItem transformContentItem)
        {
            yield return SetSampleTable(transformContentItem);
        }

        #endregion

        #region Private methods

        // ============================================================================
        // Private method(s)
        // ============================================================================

        private IReportContent SetSampleTable(TransformContentItem transformContentItem)
        {
            // Icons are shown unless the setting is NotShown; ShowAsCircle maps to Ellipse and any
            // other shown style falls back to the enum's default value.
            var sampleTable = new SampleContent(transformContentItem.Id)
            {
                IncludeSampleIcons = Context.TransformSettings.TableSampleIcons != TableSampleIcons.NotShown,

                SampleIconType = Context.TransformSettings.TableSampleIcons == TableSampleIcons.ShowAsCircle
                                     ? ShapeIconType.Ellipse
                                     : default(ShapeIconType)
            };

            var sampleTableHeaders = GetSampleTableHeaders();

            var sampleTableRowsFitResults = GetSampleTableRowsFitResults();

            // Headers must be in place before padding, because AssureRowColumnSizeMatchesHeader
            // fills gaps by walking the header ids.
            sampleTable.Headers.AddRange(sampleTableHeaders);

            foreach (var row in sampleTableRowsFitResults)
                sampleTable[row.Key] = row.Value;

            // Rows for failed fits or NaN results lack some cells, so empty strings are inserted
            // to keep cells aligned with headers.
            AssureRowColumnSizeMatchesHeader(sampleTable);

            return sampleTable;
        }

        /// <summary>
        /// Returns one row per sample in this z-container, each with an icon color and whichever
        /// value cells its fit produced.
        /// </summary>
        private Dictionary<SampleInfo, SampleContent.SampleTableRow> GetSampleTableRowsFitResults()
        {
            var sampleRows = new Dictionary<SampleInfo, SampleContent.SampleTableRow>();

            IEnumerable<ITransformData> transformData =
                Context.TransformSessionData.Where(TransformDataInfo);

            foreach (ITransformData data in transformData)
            {
                // First throws if a data item has no sample data.
                var sampleGroupInfo = data.SampleData.First();

                string tableColor = Context.SampleColors.GetTableColor(sampleGroupInfo.Sample);

                var sampleRow = new SampleContent.SampleTableRow { SampleIconColor = tableColor };

                // If two data items share the same first sample, the later row replaces the
                // earlier one.
                sampleRows[sampleGroupInfo.Sample] = sampleRow;

                TransformCurveFitResult result = data.TransformCurveFit.FittedResult;

                // Include or exclude parameter columns depending on whether fit completed successfully
                if (result.FitParameters != null)
                {
                    sampleRow.Columns.AddRange(GetParameterColumns(result));
                }

                // A NaN value leaves the result cell out, and padding later fills it with an empty
                // string.
                if (!double.IsNaN(sampleGroupInfo.CalcValue))
                {
                    sampleRow.Columns.Add(new SampleContent.SampleContentColumn(ColumnIdIncludeResult,
                                                                                sampleGroupInfo.CalcValue));
                }
            }

            return sampleRows;
        }

        /// <summary>
        /// Yields cells in the fit's parameter order, then R² if the fit reports it, mirroring the
        /// header order.
        /// </summary>
        private IEnumerable<SampleContent.SampleContentColumn> GetParameterColumns(TransformCurveFitResult result)
        {
            foreach (FitParameter parameter in result.FitParameters)
            {
                // Parameter estimates
                yield return new SampleContent.SampleContentColumn(
                    ColumnIdIncludeCoefficients + "_" + parameter.Parameter,
                    parameter.Value);
            }

            // Goodness of fit coefficent
            var goodnessMeasure = result.GoodnessMeasures?.FirstOrDefault(c => c.Type == GoodnessMeasureType.RSquared);

            if (goodnessMeasure != null)
            {
                yield return new SampleContent.SampleContentColumn(ColumnIdIncludeR2, goodnessMeasure.Value);
            }
        }

        private IEnumerable<SampleContent.SampleContentHeader> GetSampleTableHeaders()
        {
            // Parameter estimate columns
            ITransformSessionData transformSession = Context.TransformSessionData;
            // Searches the whole session, not only this z-container, for the first fit whose
            // IsSuccess is true; that single fit decides the parameter and R² headers.
            var data = transformSession.Select(d => d.TransformCurveFit).FirstOrDefault(fit => fit?.FittedResult?.IsSuccess == true);
            TransformCurveFitResult result = data?.FittedResult;
            if (result != null)
            {
                if (result.FitParameters != null)
                {
                    foreach (FitParameter parameter in result.FitParameters)
                    {
                        yield return new SampleContent.SampleContentHeader(
                            ColumnIdIncludeCoefficients + "_" + parameter.Parameter,
                            parameter.Parameter);
                    }
                }

                // Model R2 column
                var anyGoodnessMeasure = result.GoodnessMeasures?.FirstOrDefault(c => c.Type == GoodnessMeasureType.RSquared);

                if (anyGoodnessMeasure != null)
                {
                    yield return new SampleContent.SampleContentHeader(ColumnIdIncludeR2, anyGoodnessMeasure.ShortName);
                }
            }

            // Result column, including the units of the chart axis
            yield return new SampleContent.SampleContentHeader(ColumnIdIncludeResult,
                                                               ColumnIdResult +
                                                               (string.IsNullOrEmpty(ChartAxisData.Units)
                                                                    ? ""
                                                                    : " " + ChartAxisData.Units));
        }

        // This method filters data that do not belong in the same z-index.
        private bool TransformDataInfo(ITransformData c) => c.ZContainerIndex == ZContainerIndex;

        /// <summary>
        /// For each row shorter than the header list, walks the headers in order and inserts an
        /// empty cell at index i for any header id the row lacks. For example, headers [Coef_A,
        /// Coef_B, R2, Result] and a row holding only Result get blanks inserted at 0, 1 and 2,
        /// giving four aligned cells.
        /// </summary>
        private void AssureRowColumnSizeMatchesHeader(SampleContent sampleContent)
        {
            if (sampleContent == null) return;

            foreach (var sample in sampleContent.Samples)
            {
                var row = sampleContent[sample];

                // Rows with at least as many cells as there are headers are left unchanged.
                if (row.Columns.Count >= sampleContent.Headers.Count) continue;

                for (var i = 0; i < sampleContent.Headers.Count; i++)
                {
                    var headerId = sampleContent.Headers[i].Id;

                    if (row.Columns.Any(c => c.HeaderId == headerId)) continue;

                    // Inserting at the header's position rather than appending keeps each cell in
                    // the same column order as its header.
                    row.Columns.Insert(i, new SampleContent.SampleContentColumn(headerId, string.Empty));
                }
            }
        }

        #endregion
    }
}
