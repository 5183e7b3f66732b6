/*
 * Turns the configured report items into a lazy sequence of table data for one z container.
 * Generate walks the report's item array in order and skips items that fail ValidateInclusion. It
 * dispatches each remaining item on its runtime type to a generator method, and passes through
 * every result of generators that return several tables. The private TransformContentGenerate
 * converts report content items into table data, names each with a Description-prefixed id and
 * decides which results float. Both methods are iterators, so no work, check or exception happens
 * until the caller enumerates them, and each enumeration starts again from the first item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.ReportContents;

namespace NormeRex.MatrixTransform.Analysis.Generators
{
    /// <summary>
    /// Generates tables based on configuration settings.
    /// </summary>
    public partial class TableGenerator : IDisposable
    {
        /// <summary>
        /// Yields nothing, without error, when the configuration, its report or its item array is
        /// null; this check runs on the first MoveNext, not when Generate is called.
        /// </summary>
        public IEnumerable<ITableData> Generate(Containers<double> pmc, int zContainerNum)
        {
            if (this._config == null || this._config.Report == null || this._config.Report.Items == null)
            {
                yield break;
            }

            // Reset at the start of every enumeration, so enumerating the result twice begins from
            // the same counter value.
            this._transformContentIndex = 0;
            ReportItemBase[] items = this._config.Report.Items;
            for (int i = 0; i < items.Length; i++)
            {
                ReportItemBase item = items[i];
                // Items rejected for this z container produce no output and do not stop the loop.
                if (!this.ValidateInclusion(item, zContainerNum))
                {
                    continue;
                }

                // Sample tables yield exactly one result and then skip the remaining type checks.
                if (item is MatrixTransformAnalysisReportSampleTable)
                {
                    yield return this.GenerateSampleTable(pmc, zContainerNum, (MatrixTransformAnalysisReportSampleTable)item);
                    continue;
                }

                if (item is MatrixTransformAnalysisReportMatrixTable)
                {
                    // A matrix table can yield several tables, and each is passed through in
                    // order.
                    foreach (MatrixTableData data in this.GenerateMatrixTable(pmc, zContainerNum, (MatrixTransformAnalysisReportMatrixTable)item))
                    {
                        yield return data;
                    }
                }

                if (item is MatrixTransformAnalysisReportLayout)
                {
                    // The output folder must exist before a layout is generated; if it does not,
                    // enumeration throws here, after any earlier results have already reached the
                    // caller.
                    if (!Directory.Exists(this._outputFolderPath))
                    {
                        throw new DirectoryNotFoundException(string.Format("Can not find directory {0}.", this._outputFolderPath));
                    }

                    yield return this.GenerateLayout((MatrixTransformAnalysisReportLayout)item, pmc, zContainerNum);
                }

                if (item is MatrixTransformAnalysisReportMatrixView)
                {
                    // Same folder precondition as for layouts.
                    if (!Directory.Exists(this._outputFolderPath))
                    {
                        throw new DirectoryNotFoundException(string.Format("Can not find directory {0}.", this._outputFolderPath));
                    }

                    yield return this.GenerateMatrixView(pmc, zContainerNum, (MatrixTransformAnalysisReportMatrixView)item);
                }

                if (item is MatrixTransformAnalysisReportHistogram)
                {
                    yield return this.GenerateHistogram(pmc, zContainerNum, (MatrixTransformAnalysisReportHistogram)item);
                }

                if (item is MatrixTransformAnalysisReportXYPlot)
                {
                    yield return this.GenerateXYPlot(pmc, zContainerNum, (MatrixTransformAnalysisReportXYPlot)item);
                }

                if (item is MatrixTransformAnalysisReportValidationsTable)
                {
                    yield return this.GenerateValidationTable(pmc, zContainerNum, (MatrixTransformAnalysisReportValidationsTable)item);
                }

                if (item is EvaluationsTableReport)
                {
                    yield return this.GenerateEvaluationTable(pmc, zContainerNum, (EvaluationsTableReport)item);
                }

                if (item is MatrixTransformAnalysisReportNotes)
                {
                    yield return this.GenerateNote((MatrixTransformAnalysisReportNotes)item, pmc, zContainerNum);
                }

                if (item is MatrixTransformAnalysisReportText)
                {
                    yield return this.GenerateText((MatrixTransformAnalysisReportText)item, pmc, zContainerNum);
                }

                if (item is MatrixTransformAnalysisReportTransformContent)
                {
                    // Calls the overload taking the report item, pmc and container number, not the
                    // private content-list overload below.
                    yield return this.TransformContentGenerate((MatrixTransformAnalysisReportTransformContent)item, pmc, zContainerNum);
                }

                if (item is MatrixTransformAnalysisReportMeasurementMetaData)
                {
                    yield return this.GenerateMeasurementMetaDataTabel(item as MatrixTransformAnalysisReportMeasurementMetaData, pmc, zContainerNum);
                }

                if (item is MatrixTransformAnalysisReportQCResults)
                {
                    yield return this.GenerateQCContentPlaceHolder(item as MatrixTransformAnalysisReportQCResults, pmc, zContainerNum);
                }

                if (item is MatrixTransformAnalysisReportCurveOverlay)
                {
                    // Curve overlays take no pmc argument and may expand into several tables.
                    foreach (ITableData data in this.GenerateCurveOverlay(item as MatrixTransformAnalysisReportCurveOverlay, zContainerNum))
                    {
                        yield return data;
                    }
                }
            }
        }


        #region Private Methods

        /// <summary>
        /// Maps each content item to at most one table and skips items that produce none. Float is
        /// set so that the first produced table and every equation stand alone, while the rest
        /// float. Example: the items sample, equation, evaluation table and an unsupported type
        /// give Float false, false and true, and nothing for the last.
        /// </summary>
        private IEnumerable<ITableData> TransformContentGenerate(IEnumerable<IReportContent> items)
        {
            bool isFirstItem = true;
            foreach (var item in items)
            {
                ITableData tData = null;
                if (item is SampleContent)
                {
                    // Sample content gets a fresh Description-prefixed id, a content setting with
                    // Include true, and index 0.
                    tData = this.GenerateSampleContent(
                        "Description" + this.GetTransformContentUniqueId(),
                        new MatrixTransformAnalysisReportTransformContentContent { Include = true },
                        item as SampleContent,
                        0
                        );
                }

                // These two if/else chains run independently of the sample check, so if an item
                // matched more than one branch, the later assignment would replace the earlier
                // one.
                if (item is EquationContent)
                {
                    tData = this.GenerateEquation(
                        "Description" + this.GetTransformContentUniqueId(),
                        item as EquationContent
                        );
                }
                else if (item is ReportElementWithIdContent)
                {
                    tData = new ReportElementData() { ReportElement = (item as ReportElementWithIdContent).ReportElement };
                }

                if (item is SimpleCurveFitTable)
                {
                    tData = this.GenerateSimpleCurveFitTable(
                        "Description" + this.GetTransformContentUniqueId(),
                        new MatrixTransformAnalysisReportTransformContentContent { Include = true },
                        item as SimpleCurveFitTable
                        );
                }
                else if (item is EvaluationTable)
                {
                    tData = this.GenerateEvaluationContentTable(
                        "Description" + this.GetTransformContentUniqueId(),
                        item as EvaluationTable
                        );
                }

                // Skipped items leave isFirstItem unchanged, so the first table actually produced
                // is the one left non-floating.
                if (tData == null)
                {
                    continue;
                }

                tData.Float = (!isFirstItem && !(item is EquationContent));
                isFirstItem = false;
                yield return tData;
            }
        }

        #endregion Private Methods
    }
}
