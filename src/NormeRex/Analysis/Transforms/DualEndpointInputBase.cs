/*
 * Validates and runs transforms that take two one-dimensional matrices. Execute casts the first
 * two inputs and rejects an incompatible pair by logging it and throwing. It then hands the pair
 * to the subclass's ExecutePrivate and gathers flag labels and report content for the single
 * output matrix. Helpers for flag cascading and input formatting are shared with subclasses.
 */
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;

namespace NormeRex.Analysis.Transforms
{
    public abstract class DualEndpointInputBase
        : TransformBase
    {

        protected DualEndpointInputBase(Transform transform, ITransformContext transformContext)
            : base(transform, transformContext)
        { }

        protected override IEnumerable<IMatrix<double>> Execute(IReadOnlyList<IMatrix<double>> inputMatrices, out IEnumerable<PlugIns.IReportContent> reportContent, out Dictionary<string, string> customFlagLabels)
        {
            // Both casts throw if an input is not a Matrix1D<double>, and only the first two
            // entries of inputMatrices are read.
            var input0 = (Matrix1D<double>)inputMatrices[0];
            var input1 = (Matrix1D<double>)inputMatrices[1];

            // Runs before ExecutePrivate so subclasses can assume matching position counts and,
            // where both sides have points, matching point counts.
            CheckMatrixCompatibility(input0, input1);

            var result = ExecutePrivate(input0, input1);

            // Flag labels are built from the finished result together with both inputs, so this
            // step must follow ExecutePrivate.
            customFlagLabels = GetCustomFlagLabels(result, new IMatrix<double>[] { input0, input1 });
            reportContent = GetReportContent();
            return new[] {result};
        }

        private void CheckMatrixCompatibility(Matrix1D<double> left, Matrix1D<double> right)
        {
            var errorMessage = CheckMatrixCompatibilityAndGetErrorMessage(left, right);
            // An empty message means the pair passed every check; any other message is logged at
            // error level and thrown as an invalid-configuration exception.
            if (string.IsNullOrEmpty(errorMessage))
            {
                return;
            }

            TransformLogger.Write("Output matrix was not created: " + errorMessage, CalculationLogLevel.Error);
            throw GetInvalidTransformConfigurationException(errorMessage);
        }

        protected abstract Matrix1D<double> ExecutePrivate(Matrix1D<double> left, Matrix1D<double> right);

        protected bool IsInvalidInput(PointBase left, PointBase right)
        {
            var result = left.IsFlaggedOrEmpty() || right.IsFlaggedOrEmpty();

            // When FlagCascade is off this always returns false, so flagged or empty points reach
            // the calculation instead of giving a flagged output.
            return FlagCascade ? result : false;
        }

        protected string FormatDualInput(Variable left, Variable right)
        {
            return "Input values x=" + FormatVariable(left) + ", y=" + FormatVariable(right);
        }

        /// <summary>
        /// Returns the message of the first rule that fails, checked in order: both matrices must
        /// have DataType X, the position counts must match, then the point counts must match per
        /// position. For example, if position 2 holds 5 points on the left and 4 on the right, the
        /// third rule fails; if either side had no points there, that index would be skipped.
        /// </summary>
        private string CheckMatrixCompatibilityAndGetErrorMessage(IMatrix matrix0, IMatrix matrix1)
        {
            if (matrix0.DataType != MatrixDataType.X || matrix1.DataType != MatrixDataType.X)
            {
                return GetType().Name + " transform support only Endpoint data type.";
            }

            if (matrix0.NumPositions != matrix1.NumPositions)
            {
                return GetType().Name + " transform require the same positions count for both input matrix.";
            }

            for (var index = 0; index < matrix0.NumPositions; index++)
            {
                var position0 = matrix0[index];
                var position1 = matrix1[index];

                if (position0.HasPoints && position1.HasPoints && position0.NumPoints != matrix1[index].NumPoints)
                {
                    return GetType().Name + " transform require the same number of points for each position.";
                }
            }

            return string.Empty;
        }
        
        protected override TransformSettingsExcludedResults GetExcludedResults()
        {
            // Without an explicit setting, no results are excluded.
            if (!Transform.Settings.ExcludedResultsSpecified)
            {
                return TransformSettingsExcludedResults.None;
            }

            return Transform.Settings.ExcludedResults;
        }
    }
}
