/*
 * Builds report content for one container: label rows for evaluation results, rendered layout
 * images and matrix tables. ExpandEvaluationLabels binds the result to the evaluator variable "x"
 * and tests each label rule's condition, gathering the matching labels, colours, symbol and
 * highlight flag. GenerateLayout renders the container's layout to PNG and EMF files in the output
 * folder and returns a LayoutData that refers to them by file name. GenerateMatrixTable yields
 * either one table for all matrices or one table per matrix, and each is built by
 * GetMatrixTableData, which sets the header, keys and title before PopulateMatrixTableRows fills
 * the rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.XPath;
using NormeRex.Analysis.Expressions;
using NormeRex.CurveFits;
using NormeRex.Data.Kernel;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.MatrixTransform.Analysis;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Exceptions;
using NormeRex.MatrixTransform.Analysis.Exceptions;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Properties;
using NormeRex.MatrixTransform.Analysis.ProcessorData;
using NormeRex.Data.Persistence.RCI;
using System.Collections.Generic;
using Pmc = NormeRex.Data.Pmc;

namespace NormeRex.MatrixTransform.Analysis.Generators
{
    public partial class TableGenerator : IDisposable
    {
        /// <summary>
        /// The evaluation's own rules replace the table-level rules rather than adding to them;
        /// table rules are used only when the evaluation has none, and no rule is tested when
        /// success is false.
        /// </summary>
        private TableRowInfo ExpandEvaluationLabels(EvaluationTableEvaluation evaluation, double result,
            ReportLabelRule[] evaluationTableReportLabels, Evaluator ev, bool success)
        {
            var labels = new List<string>();
            var style = new ReplicateStyle();
            var highlightRow = false;
            StockImageType? labelSymbol = null;

            if (success && ((evaluation.ReportLabels != null && evaluation.ReportLabels.Any()) ||
                            (evaluationTableReportLabels != null && evaluationTableReportLabels.Any())))
            {
                // Conditions refer to the result as "x"; the evaluator keeps this value after the
                // method returns.
                ev.SetVariableValue("x", result);

                foreach (var rl in (evaluation.ReportLabels != null && evaluation.ReportLabels.Any())
                    ? evaluation.ReportLabels
                    : evaluationTableReportLabels)
                {
                    double r;

                    // A non-blank return from EvaluateSafe skips the rule instead of throwing, and
                    // a result with magnitude at or below 1e-05 counts as false, so a condition
                    // yielding 0.000001 does not match.
                    if (!string.IsNullOrWhiteSpace(EvaluatorHelper.EvaluateSafe(ev, rl.Condition, out r)) ||
                        !(Math.Abs(r) > 1e-05)) continue;
                    var label = EvaluateLabelVariables(rl.Label, result, evaluation.NumericalFormatting);

                    // The symbol comes from the first matching rule that yields one; later matches
                    // cannot replace it.
                    if (labelSymbol == null)
                        labelSymbol = GetRuleLabelSymbol(rl);

                    labels.Add(label);
                    style.UpdateColorsIfEmpty(rl.ForeColour, rl.BackColour);

                    // This is overwritten on every match, so the last matching rule decides; an
                    // earlier highlighting rule is lost if a later match does not highlight.
                    highlightRow = rl.HighlightTableRowSpecified && rl.HighlightTableRow;
                }
            }

            return new TableRowInfo(labels, style, highlightRow, labelSymbol);
        }

        private string FormatEvaluationResult(EvaluationTableEvaluation evaluation, double result)
        {
            return Format(evaluation.NumericalFormatting, result, null);
        }

        private string GetEvaluationAndValidationErrorMessage(string tableId, string description, string expression, string errorMessage)
        {
            return string.Format("Evaluation of {0} {1} expression '{2}' failed: {3}", tableId, description, expression,
                errorMessage);
        }

        private ITableData GenerateLayout(MatrixTransformAnalysisReportLayout item, Pmc.Containers<double> pmc, int zContainerNum)
        {
            // Excluded items yield null rather than an empty LayoutData.
            if (!item.Include)
                return null;

            // The renderer takes an index derived from the container number, not the number
            // itself.
            var plateIndex = _layout.GetContainerIndexByPlateIndex(zContainerNum);
            var renderer = new LayoutRenderer(_layout, plateIndex)
            {
                LayoutBorderThickness = 1, TransparentBackground = false, ShouldDrawLegend = true, ShouldTrimImage = true, UsePositionHeaders = true
            };

            // Large is the default when the item does not specify a size.
            var layoutSize = LayoutSize.Large;
            if (item.SizeSpecified) 
                layoutSize = item.Size;

            SetLayoutSize(renderer, layoutSize);

            // Names combine prefix, item id and container number, so each container gets its own
            // files; prefix "r", id "L1", container 2 gives "r.L1-2-img.png".
            var sourceBitmap = Path.Combine(_outputFolderPath, string.Format("{0}.{1}-{2}-img.png", _filePrefix, item.Id, zContainerNum));
            renderer.SaveAsPng(sourceBitmap);

            var sourceVector = Path.Combine(_outputFolderPath, string.Format("{0}.{1}-{2}-img.emf", _filePrefix, item.Id, zContainerNum));
            renderer.SaveAsEmf(sourceVector);

            // Only the file name part of each path is stored.
            return new LayoutData
            {
                Id = AddPlateNumToId(item.Id, pmc, zContainerNum),
                SheetName = ReportElementMacrosHelper.ApplyMacros(item.SheetName, zContainerNum),
                SourceBitmap = Path.GetFileName(sourceBitmap),
                SourceVector = Path.GetFileName(sourceVector),
                Title = ReportElementMacrosHelper.ApplyMacros(item.Title, zContainerNum)
            };
        }

        /// <summary>
        /// Height stays 500 for every listed size; any other size leaves the renderer's size
        /// unchanged.
        /// </summary>
        private void SetLayoutSize(LayoutRenderer renderer, LayoutSize size)
        {
            if (size == LayoutSize.XLarge)
                renderer.SetSize(868, 500);
            else
            {
                if (size == LayoutSize.Large)
                    renderer.SetSize(616, 500);
                else
                {
                    if (size == LayoutSize.Medium)
                        renderer.SetSize(439, 500);
                }
            }
        }

        /// <summary>
        /// This is a lazy iterator, so nothing is built until the caller enumerates it.
        /// </summary>
        private IEnumerable<Data.Report.MatrixTableData> GenerateMatrixTable(Pmc.Containers<double> pmc, int zContainerNum, MatrixTransformAnalysisReportMatrixTable mtaTable)
        {
            var isSeparatedArrangement = mtaTable.Arrangement == MatrixTransformAnalysisReportMatrixTableArrangement.SeparateTable;
            var matrixInfos = Data.GetMatrixInfos(mtaTable.Matrix, true);
            if (!isSeparatedArrangement)
                yield return GetMatrixTableData(pmc, zContainerNum, mtaTable, matrixInfos);
            else
            {
                // Only the first separated table may take the configured title; later ones fall
                // back to their matrix name.
                var isFirstSeparatedTitleIncluding = true;
                foreach (var info in matrixInfos)
                {
                    // Each separated table gets a one-entry dictionary, so its Keys stay null.
                    var separatedMatrixInfo = new Dictionary<string, MatrixInfo> { { info.Key, info.Value } };
                    yield return GetMatrixTableData(pmc, zContainerNum, mtaTable, separatedMatrixInfo, isFirstSeparatedTitleIncluding);
                    isFirstSeparatedTitleIncluding = false;
                }
            }
        }

        private MatrixTableData GetMatrixTableData(Pmc.Containers<double> pmc, int zContainerNum, MatrixTransformAnalysisReportMatrixTable mtaTable,
            Dictionary<string, MatrixInfo> matrixInfos, bool isFirstSeparatedTitleIncluding = false)
        {
            var md = new Data.Report.MatrixTableData
            {
                Id = AddPlateNumToId(mtaTable.Id, pmc, zContainerNum),
                Header = new List<int>(),
                SheetName = ReportElementMacrosHelper.ApplyMacros(mtaTable.SheetName, zContainerNum)
            };

            ApplyThumbPlotSettings(md, mtaTable);

            // Thumb plot settings are applied before this check, so an empty table still carries
            // them, with an empty header.
            if (!matrixInfos.Any())
            {
                md.IsEmpty = true;
                return md;
            }

            var typesInSwap = matrixInfos.Select(x => x.Value.Type).ToList();
            md.TypesInCell = typesInSwap;
            // Columns are numbered from 1 to the layout width, so a width of 12 gives 1 through
            // 12.
            md.Header = Enumerable.Range(1, _layout.Width).ToList();
            // Keys are filled only when several matrices share one table; a single matrix gives
            // null.
            md.Keys = matrixInfos.Count > 1 ? matrixInfos.Select(x => x.Value.GetContainerMatrixInfo(zContainerNum).Name).ToList() : null;

            // Thumb plots need both the flag and its Specified marker set.
            md.IncludeThumbPlots = mtaTable.IncludeThumbPlots && mtaTable.IncludeThumbPlotsSpecified;

            if (mtaTable.Arrangement == MatrixTransformAnalysisReportMatrixTableArrangement.OnTheSameTable)
                md.Title = ReportElementMacrosHelper.ApplyMacros(mtaTable.Title, zContainerNum);
            else
            {
                // A blank configured title on the first separated table also falls back to the
                // name of its single matrix for this container.
                md.Title = isFirstSeparatedTitleIncluding && !string.IsNullOrWhiteSpace(mtaTable.Title) 
                    ? ReportElementMacrosHelper.ApplyMacros(mtaTable.Title, zContainerNum)
                    : matrixInfos.FirstOrDefault().Value.GetContainerMatrixInfo(zContainerNum).Name;
            }

            // Rows are filled last, after the header, keys and types are in place.
            PopulateMatrixTableRows(pmc, zContainerNum, mtaTable, matrixInfos, md);

            return md;
        }
    }
}
