/*
 * Computes the point-by-point difference of two one-dimensional Endpoint matrices, first minus
 * second. Perform materialises the inputs and hands them to PerformPrivate, which checks the
 * matrix count, data types, shapes and settings in that order. It then subtracts the matrices over
 * the used positions and merges in excluded results. The flagged position numbers it returns
 * become the custom flag labels, and the report content is attached alongside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.ReportContents;

namespace NormeRex.MatrixTransform.Analysis.Transforms
{
    public class MatrixDifference : TransformBase
    {
        public MatrixDifference(MatrixTransformAnalysisTransformsTransform transform, Layout layout)
            : base(transform, layout)
        {
        }

        /// <summary>
        /// The result holds at most one matrix; when a check fails it is empty, and
        /// flaggedPositions stays an empty list.
        /// </summary>
        public override IEnumerable<IMatrix<double>> Perform(IEnumerable<IMatrix<double>> inputMatrices, out IEnumerable<IReportContent> reportContent, out Dictionary<string, string> customFlagLabels)
        {
            Logger.WriteCalculationLog(string.Format("Evaluating {0} transform.", "MatrixDifference"), NormeRex.MatrixTransform.Analysis.Logger.AnalysisLoggerLevel.Summary);
            List<int> flaggedPositions;
            List<IMatrix<double>> inputMatricesList = inputMatrices.ToList();
            var outMatrix = PerformPrivate(inputMatricesList, out flaggedPositions).ToList();

            // The labels are built from the same list that PerformPrivate received, so the flagged
            // position numbers line up with the inputs.
            customFlagLabels = GetCustomFlagLabelDictionary(flaggedPositions, inputMatricesList);
            reportContent = GetReportContent();
            Logger.WriteCalculationLog(string.Format("Evaluation of {0} transform finished.", "MatrixDifference"), NormeRex.MatrixTransform.Analysis.Logger.AnalysisLoggerLevel.Summary);
            return outMatrix;
        }
		
        private IEnumerable<IMatrix<double>> PerformPrivate(IEnumerable<IMatrix<double>> inputMatrices, out List<int> flaggedPositionsNums)
        {
            List<IMatrix<double>> inputMatricesList = inputMatrices.ToList();
            flaggedPositionsNums = new List<int>();

            // The count check runs before inputs [0] and [1] are read.
            if (!ValidateMatrixCount(inputMatricesList)) { return Enumerable.Empty<IMatrix<double>>(); }
            string errorMessage = ValidateMatrix(inputMatricesList[0], inputMatricesList[1]);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                WriteCalcErrorLogMatrixNotCreated(errorMessage);
                return Enumerable.Empty<IMatrix<double>>();
            }

            // These casts rely on ValidateMatrix having already accepted both matrices as Endpoint
            // data with matching shapes.
            Matrix1D<double> firstMatrix = (Matrix1D<double>)inputMatricesList[0];
            Matrix1D<double> secondMatrix = (Matrix1D<double>)inputMatricesList[1];

            // Invalid settings still yield one matrix: an empty clone of the first input, not an
            // empty sequence.
            if (!ValidateSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsMatrixDifference>())
            {
                return new List<IMatrix<double>>{firstMatrix.CloneAsEmptyMatrix()};
            }

            // Each used position subtracts the second value from the first, so 5 and 3 give 2.
            // Excluded results and positions are then merged back in, using the first matrix as
            // the source.
            return new List<IMatrix<double>>
                                  {
                                      MatrixHelper.AddExcludedResults(
                                          MatrixHelper.PerformForEachPosition(firstMatrix, secondMatrix, GetAllUsedPosition(),
                                                                              (ind, x, y) =>
                                                                              new Point1D<double>(
                                                                                  x - y, false),
                                                                              out flaggedPositionsNums),
                                          firstMatrix,
                                          GetExcludedResults(),
                                          GetExcludedPosition())
                                  };
        }

        /// <summary>
        /// The parameters are dynamic, so DataType, Count and the indexers are resolved at run
        /// time. The first failing check returns its message and an empty string means valid.
        /// </summary>
        private string ValidateMatrix(dynamic firstMatrix, dynamic secondMatrix)
        {
            var firstMatrixDataType = firstMatrix.DataType;
            var secondMatrixDataType = secondMatrix.DataType;

            if(firstMatrixDataType != MatrixDataType.Endpoint || secondMatrixDataType != MatrixDataType.Endpoint)
            {
                return string.Format("{0} transform support only Endpoint data type.", "MatrixDifference");
            }

            if(firstMatrix.Count != secondMatrix.Count)
            {
                return string.Format("{0} transform require the same positions count for both input matrix.", "MatrixDifference");
            }

            // Both counts match by this point, so index i is valid in both matrices and only
            // per-position point counts remain to compare.
            for (int i = 0; i < firstMatrix.Count; ++i)
            {
                if(firstMatrix[i].Count != secondMatrix[i].Count)
                {
                    return string.Format("{0} transform require the same points count for each position.", "MatrixDifference");
                }
            }
            return string.Empty;
        }

        protected override MatrixTransformAnalysisTransformsTransformSettingsExcludedResults GetExcludedResults()
        {
            // When the optional ExcludedResults setting is not present, the method falls back to
            // none rather than returning an unset value.
            if (Transform.Settings.ExcludedResultsSpecified)
            {
                return Transform.Settings.ExcludedResults;
            }
            else
            {
                return MatrixTransformAnalysisTransformsTransformSettingsExcludedResults.none;
            }
        }
    }
}
