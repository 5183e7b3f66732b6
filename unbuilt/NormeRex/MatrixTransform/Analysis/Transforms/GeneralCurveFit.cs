/*
 * Runs a general curve fit on a single one-dimensional input matrix for the current plate and
 * returns one output matrix along with report content. Perform checks the input matrices first and
 * then the settings. ValidateSettings copies the flag rules, calculate-from source, predict input
 * and points-on-curve from the XML settings into base-class state. After that, Perform registers
 * the fit output variables, builds the evaluation table, computes the output matrix and collects
 * the report content. The plate's fit data is looked up again from TransformData each time Data is
 * read.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.CurveFits;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.TransformData;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;
using NormeRex.MatrixTransform.Analysis.ReportContents;

namespace NormeRex.MatrixTransform.Analysis.Transforms
{
    public class GeneralCurveFit : CurveFitTransformBase
    {
        /// <summary>
        /// Set by CalculateFitEvaluationTable and mirrored on Data.FitEvaluationTable; it holds
        /// null when the built table has no rows.
        /// </summary>
        private EvaluationTable _fitEvaluationTable;
        private readonly Dictionary<string, string> _customFlagLabels = new Dictionary<string, string>();

        public GeneralCurveFit(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails)
            : base(transform, layoutDetails)
        {
        }

        #region overriden methods

        public override IEnumerable<IMatrix<double>> Perform(
            IEnumerable<IMatrix<double>> inputMatrices, out IEnumerable<IReportContent> reportContent,
            out Dictionary<string, string> customFlagLabels)
        {
            Logger.WriteCalculationLog(string.Format("Evaluating {0} transform.", nameof(GeneralCurveFit)),
                AnalysisLoggerLevel.Summary);

            reportContent = Enumerable.Empty<IReportContent>();
            customFlagLabels = new Dictionary<string, string>();

            // Check input data
            var matricesList = inputMatrices.ToList();
            // If the matrix check fails, an empty sequence is returned, so the caller gets no
            // output matrix.
            if (!ValidateMatrixCountAndType(matricesList))
            {
                return Enumerable.Empty<IMatrix<double>>();
            }

            // If the settings are invalid, a single empty clone of the first input is returned
            // instead of nothing, and no fit is attempted.
            if (!ValidateSettings())
            {
                return new List<IMatrix<double>>
                       {
                           MatrixHelpers.CloneAsEmptyMatrix((Matrix1D<double>)matricesList[0])
                       };
            }

            Logger.WriteCalculationLog($"Fit Method: {Data.FitSettings.FitMethodDisplayName}", AnalysisLoggerLevel.Summary);

            // A null or empty weight-method string is logged as "None".
            if (!string.IsNullOrEmpty(AnalysisControlHelper.GetWeightMethodString(Data.FitSettings.WeightMethod)))
                Logger.WriteCalculationLog($"Weight method: {AnalysisControlHelper.GetWeightMethodString(Data.FitSettings.WeightMethod)}",
                    AnalysisLoggerLevel.Summary);
            else
                Logger.WriteCalculationLog("Weight method: None",
                    AnalysisLoggerLevel.Summary);

            // Only the first output matrix entry is used; LINQ First throws if OutputMatrixInfo is
            // empty.
            var outputMatrixInfo = OutputMatrixInfo.First();
            var outputMatrixIndex = outputMatrixInfo.Index;
            CurveFitHelper.AddTransformFitOutputVariables(Data.CurveFit,
                EvaluatorProvider, TransformOutputData, Logger, TransformIndex, PlateIndex, outputMatrixIndex);

            // The table is stored both in the field and on Data; an empty table is stored as null.
            CalculateFitEvaluationTable("fitEvaluationTable");

            var outputMatrices = new List<IMatrix<double>>();
            outputMatrices.Add(CalculateOutputMatrix((Matrix1D<double>)matricesList[0]));

            // Null entries from GetReportContent are dropped, and the result is materialized into
            // a list.
            reportContent = GetReportContent().Where(x => x != null).ToList();
            customFlagLabels = _customFlagLabels;

            Logger.WriteCalculationLog(string.Format("Evaluation of {0} transform finished.", nameof(GeneralCurveFit)),
                AnalysisLoggerLevel.Summary);

            return outputMatrices;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Calculates output matrix.
        /// </summary>
        /// <param name="matrix">Input matrix.</param>
        /// <returns>Output matrix.</returns>
        private IMatrix<double> CalculateOutputMatrix(Matrix1D<double> matrix)
        {
            // Data is looked up again here; if it is invalid, the result is an empty clone with
            // the input's shape, not a fit.
            return Data.IsValid ? CalculateOutputMatrix(matrix, Data.CurveFit, Data.FitSettings) : MatrixHelpers.CloneAsEmptyMatrix(matrix);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void AddPointOnChart(int typeId, double x, double y)
        {
            // Each typeId gets its own list the first time a point arrives; later points with that
            // id are appended to it.
            if (!Data.PointsOnCurve.ContainsKey(typeId))
                Data.PointsOnCurve.Add(typeId, new List<Point2D<double>>());
            Data.PointsOnCurve[typeId].Add(new Point2D<double>(x, y, false));
        }
        
        /// <summary>
        /// Calculates table with evaluation of fit graph [left].
        /// </summary>
        /// <param name="id">ID of created table entry (should be unique in whole report).</param>
        /// <param name="toRight">False if table is to be displayed on left, True if on right.</param>
        private void CalculateFitEvaluationTable(string id, bool toRight = false)
        {
            // Null when the settings are missing or belong to another transform type; the null is
            // passed on to the table calculation unchanged.
            var evaluations = (Transform.Settings?.Item as MatrixTransformAnalysisTransformsTransformSettingsGeneralCurveFit)?.Evaluations;
            Logger.WriteCalculationLog("Calculation of FitEvaluationTable:", AnalysisLoggerLevel.Summary);

            var table = new EvaluationTable
            {
                ID = id
            };
            table.TableData.IncludeDescription = true;
            table.TableData.IncludeExpression = false;
            table.TableData.IncludeHeader = false;
            table.TableData.DescriptionColumnIsBold = true;


            CalculateFitEvaluationTable(Data.CurveFit, evaluations, table);
            if (toRight)
                table.ElementAlignment = BaseReportElementWithIdElementAlignment.Right;

            // A table with zero rows is treated as absent, so null is stored rather than an empty
            // table.
            _fitEvaluationTable = table.TableData.Rows.Count == 0 ? null : table;
            Data.FitEvaluationTable = _fitEvaluationTable;
        }

        internal override void AddEvaluationPointToPlot(StandardCurveFit.EvaluationPoint evalPoint)
        {
            // Add Evaluation Points that don't already exist
            if (Data.EvaluationPoints.All(p => p.Description != evalPoint.Description))
            {
                Data.EvaluationPoints.Add(evalPoint);
            }
        }

        private bool ValidateSettings()
        {
            // Validate Settings
            if (!ValidateSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsGeneralCurveFit>())
            {
                return false;
            }

            // Data is null when no GeneralCurveFitData entry lists the current plate in ForPlates.
            if (Data == null || !Data.IsValid)
            {
                WriteToErrorAndCalculationLog(string.Format("{0} transform settings are not valid.", Transform.ClassName), null);
                return false;
            }
            var settings = (MatrixTransformAnalysisTransformsTransformSettingsGeneralCurveFit)Transform.Settings.Item;
            CustomFlagsRules = settings.Flags;
            CalculateFrom = settings.CalculateFrom;
            // When PredictInput is absent from the XML, XmlConcentration is used.
            PredictInput = settings.PredictInputSpecified ? settings.PredictInput : MatrixTransformAnalysisTransformsTransformSettingsGeneralCurveFitPredictInput.XmlConcentration;
            // The parsed ids are appended to PointsOnCurve, not written over it, so each
            // successful validation adds them again.
            PointsOnCurve.AddRange(CsvFormatter.ReadCsvToInts(settings.PointsOnCurve));
            return true;
        }

        private GeneralCurveFitData Data
        {
            get
            {
                // Returns the first entry that covers PlateIndex, or null if none does; this runs
                // a new LINQ query on every access.
                return TransformData.OfType<GeneralCurveFitData>().FirstOrDefault(x => x.ForPlates.Contains(PlateIndex));
            }
        }
        #endregion
    }
}
