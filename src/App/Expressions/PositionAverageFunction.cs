/*
 * Averages numeric position values and finds the positions that belong to a sample group. Average
 * reads one container when the expression names a container, or gathers values from every
 * container when it is top-level, leaving out flagged or empty positions. Position lookups go
 * through MatrixContainer, which picks field or numeric data, then AsEndpointMatrix, which yields
 * a Matrix1D<double>. Container, matrix and position indices in expressions are 1-based; a zero
 * index falls back to the matching Context index, and the result is validated and made 0-based.
 * When NumericData is null, lookups return a dummy position and container and matrix indices
 * collapse to 0.
 */
using NormeRex;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Expressions;
using App.Interop;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Expressions
{
    internal class PositionAverageFunction : ExpressionFunctionBase2
    {
        public PositionAverageFunction(IFunctionContext context) : base(context)
        { }

        /// <summary>
        /// A top-level expression names no container, so the value is averaged over all containers
        /// instead of read from one.
        /// </summary>
        public double Average(PositionExpression inputs)
        {
            if (!inputs.IsTopLevel)
            {
                // Only get the value on the given container
                return AverageOfExistingPosition(inputs);
            }
            else
            {
                return AverageAcrossContainers(inputs);
            }
        }

        private double AverageAcrossContainers(PositionExpression inputs)
        {
            // Without NumericData one container is assumed. Each 0-based i becomes the 1-based
            // container i+1, and AsArrayOrEmpty turns a flagged value into no element. For
            // example, with three containers holding 2, flagged and 4, the array is {2, 4} and the
            // average is 3.
            var averages = Enumerable.Range(0, NumericData?.NumContainers ?? 1)
                .SelectMany(i => GetValueOrEmpty(new PositionExpression(inputs, i + 1)).AsArrayOrEmpty())
                .ToArray();

            // Only reached when every container's value was flagged or empty, which would leave
            // Average() with no input.
            if (!averages.Any())
            {
                throw new NormeRex.PlugIns.Expressions.CalculationException(inputs.Expression, $"Position { PositionToString(inputs) } is flagged on all containers.");
            }
            return averages.Average();
        }

        private string PositionToString(PositionExpression inputs)
        {
            // UPositionIndex is 1-based, so 1 is subtracted before it is formatted as an id for
            // the layout width.
            return PositionHelpers.GetPositionId(inputs.UPositionIndex - 1, Layout.Width);
        }

        private double AverageOfExistingPosition(PositionExpression inputs)
        {
            var average = GetValueOrEmpty(inputs);
            // A null result from GetValueOrEmpty means the position is flagged or empty.
            if (average == null)
            {
                throw new CalculationException($"Position {inputs.Expression} is flagged.");
            }
            return (double)average;
        }

        private double? GetValueOrEmpty(PositionExpression inputs)
        {
            var p = GetPosition(inputs);
            if (p.IsFlaggedOrEmpty())
            {
                return default(double?);
            }
            // Only the first value of the position is used.
            return p.First().Value;
        }

        public Position1D<double> GetPosition(PositionExpression inputs)
        {
            // Without NumericData, a position holding DummyValue is returned and no index
            // validation runs.
            return NumericData == null
                ? new Position1D<double>(DummyValue)
                : NumericContainer(inputs)[GetPositionIndex0Based(inputs.UPositionIndex)];
        }

        public IPosition GetPositionItem(PositionExpression inputs)
        {
            // Unlike GetPosition, this indexes the raw container matrix, which may be a string
            // field matrix, without converting it to an endpoint matrix.
            return NumericData == null
                ? new Position1D<double>(DummyValue)
                : MatrixContainer(inputs)[GetPositionIndex0Based(inputs.UPositionIndex)];
        }

        public IEnumerable<IPosition> GetPositions(SampleExpression sample, ToggleState group = ToggleState.Disabled)
        {
            return AllInputsAssociatedWith(sample, group)
                .Select(GetPositionItem);
        }

        public IEnumerable<double> GetValues(SampleExpression sample, ToggleState group = ToggleState.Disabled)
        {
            // Flagged or empty positions add nothing, so the sequence can be shorter than the
            // number of matching positions.
            return AllInputsAssociatedWith(sample, group)
                .SelectMany(i => Averages(i));
        }

        private IEnumerable<PositionExpression> AllInputsAssociatedWith(SampleExpression context, ToggleState group = ToggleState.Disabled)
        {
            // If no position matches on any container, the fallback is ExceptionIfNoMatches, which
            // throws rather than returning a position.
            return SamplesOnContainers(context)
                .SelectMany(p => GetPositionIdsForSampleGroup(p, group))
                .DefaultIfEmpty(() => ExceptionIfNoMatches(context));
        }

        private IEnumerable<SampleExpression> SamplesOnContainers(SampleExpression context)
        {
            if (context.IsTopLevel)
            {
                // A top-level sample expression is expanded into one expression per container,
                // using 1-based container numbers.
                return Enumerable.Range(0, NumericData?.NumContainers ?? 1).Select(i => new SampleExpression(context, i + 1));
            }
            return context.AsArray();
        }

        private Matrix1D<double> NumericContainer(NamedExpression inputs)
        {
            var matrix = AsEndpointMatrix(inputs);
            // A null result from AsEndpointMatrix means neither supported matrix type matched.
            if (matrix == null)
            {
                throw new ExpressionValidationException(inputs.Expression, "The matrix type is not supported.");
            }
            return matrix;
        }

        private IEnumerable<PositionExpression> GetPositionIdsForSampleGroup(SampleExpression context, ToggleState group)
        {
            // The container number in the expression is a plate index, so it is mapped to the
            // index of the container in the layout.
            var cIdx = GetContainerIdx(context);
            var c = Layout.Containers[cIdx];
            var sample = GetSample(cIdx, context.SampleInfo, group);
            // Each position id that matches the resolved sample type and group becomes a position
            // expression tied to this sample expression.
            return c.GetPositionIdsByTypeAndGroup(sample, LayoutRowCountMeaning.LayoutGroups, 1)
                .Select(pId => new PositionExpression(context.Expression, pId, context));
        }

        private int GetContainerIdx(MatrixReference context)
        {
            var plateIdx = GetContainerIndex0Based(context.UContainerIndex);
            return Layout.GetContainerIndexByPlateIndex(plateIdx);
        }

        private PositionExpression ExceptionIfNoMatches(SampleExpression context)
        {
            // -1 marks a top-level expression, so the error message names the layout instead of a
            // container.
            var cIdx0Based = (context.IsTopLevel) ? -1 : GetContainerIdx(context);
            throw OnNoMatchingSampleType(context.Expression, cIdx0Based);
        }

        private Exception OnNoMatchingSampleType(string expression, int cIdx0Based)
        {
            var message = $"There are no positions of sample group \"{expression}\" on";
            // With one container or no container given, the message ends "on layout."; otherwise a
            // 0-based index of 1 is reported as "container 2."
            return (Layout.Containers.Count <= 1 || cIdx0Based <= -1)
                ? new ExpressionValidationException(expression, message + " layout.")
                : new ExpressionValidationException(expression, $"{message} container {cIdx0Based + 1}.");
        }

        private Matrix1D<double> AsEndpointMatrix(MatrixReference inputs)
        {
            var matrix = MatrixContainer(inputs);
            switch (matrix)
            {
                // A numeric matrix is accepted only when its descriptor is of Endpoint type; the
                // as cast gives null if it is not a Matrix1D.
                case IMatrix<double> numericMatrix when MatrixDescriptor(inputs)?.Type == MatrixType.Endpoint:
                    return numericMatrix as Matrix1D<double>;

                // A string field matrix is accepted only when its descriptor marks it as a numeric
                // field, and its strings are then converted to an endpoint matrix.
                case IMatrix<string> fieldMatrix when MatrixDescriptor(inputs) is Matrix descriptor
                    && descriptor.Type == MatrixType.Field
                    && descriptor.FieldType == MatrixFieldType.Numeric:
                    var stringMatrix = fieldMatrix as Matrix1D<string>;
                    return stringMatrix == null ? null : stringMatrix.ConvertNumericFieldToEndpoint();

                // When Measurements is null the descriptor is null, so both cases above fail and
                // null is returned here.
                default:
                    return null;
            }
        }

        private IMatrix MatrixContainer(MatrixReference inputs)
        {
            // Field data is used if either the reference or the function context marks the field
            // as numeric.
            if (!IsFieldNumeric(inputs))
            {
                return NumericMatrix(inputs.UContainerIndex, inputs.UMatrixIndex);
            }
            return FieldMatrix(inputs.UContainerIndex, inputs.UMatrixIndex);
        }

        private Matrix MatrixDescriptor(MatrixReference inputs)
        {
            if (Measurements == null)
            {
                return null;
            }
            return !IsFieldNumeric(inputs) ? MatrixFromEndpoint(inputs) : MatrixFromField(inputs);
        }

        private Matrix MatrixFromEndpoint(MatrixReference inputs)
        {
            var containerIdx = GetContainerIndex0Based(inputs.UContainerIndex);
            var matrixIdx = GetMatrixIndexOnContainer(inputs.UMatrixIndex, containerIdx);
            // ElementAtOrDefault returns null when the index is out of range.
            return (from m in Measurements.Matrices
                    select m).ElementAtOrDefault(matrixIdx);
        }

        private Matrix MatrixFromField(MatrixReference inputs)
        {
            var matrixIdx = GetMatrixIndexOnField(inputs.UMatrixIndex);
            return (from m in Measurements.FieldMatrices
                    select m).ElementAtOrDefault(matrixIdx);
        }

        private bool IsFieldNumeric(MatrixReference inputs)
        {
            return inputs.IsNumericField || Context.IsFieldNumeric;
        }

        private IMatrix<double> NumericMatrix(int container, int matrix)
        {
            if (NumericData == null)
            {
                // ThrowContainersNotSpecified always throws, so the indexing below is never
                // reached without NumericData.
                ThrowContainersNotSpecified("Numeric");
            }
            var c = GetContainerIndex0Based(container);
            var m = GetMatrixIndexOnContainer(matrix, c);
            return NumericData[c][m];
        }

        private IMatrix<string> FieldMatrix(int container, int matrix)
        {
            if (FieldData == null)
            {
                ThrowContainersNotSpecified("Field");
            }
            var c = GetField0Based(container);
            var m = GetMatrixIndexOnField(matrix);
            return FieldData[c][m];
        }

        private static void ThrowContainersNotSpecified(string type)
        {
            throw new ExpressionContextException(type + " containers has not been specified.");
        }

        private int GetContainerIndex0Based(int container)
        {
            if (NumericData == null)
            {
                return 0;
            }
            // For example, a container of 0 with a context container of 2 resolves to 2, which is
            // validated and returned as 1.
            return ValidateContainerIndex(RelativeOrContext(container, Context.UContainerIndex)) - 1;
        }

        private int GetField0Based(int container)
        {
            // With plex containers all field data sits at index 0, whatever container the
            // expression names.
            var usedForPlex = Measurements?.UsePlexContainers ?? false;
            return (usedForPlex) ? 0 : GetContainerIndex0Based(container);
        }

        private int GetMatrixIndexOnContainer(int matrix, int containerIndex)
        {
            if (NumericData == null)
            {
                return 0;
            }
            return ValidateContainerMatrixIndex(RelativeOrContext(matrix, Context.UMatrixIndex), containerIndex) - 1;
        }

        private int GetMatrixIndexOnField(int matrix)
        {
            return ValidateNumericFieldMatrixIndex(RelativeOrContext(matrix, Context.UMatrixIndex)) - 1;
        }

        private int GetPositionIndex0Based(int relativePositionIndex)
        {
            return ValidatePositionIndex(RelativeOrContext(relativePositionIndex, Context.UPositionIndex)) - 1;
        }

        private int RelativeOrContext(int relative, int context)
        {
            // Zero means the expression gave no index, so the context value is used.
            return relative != 0 ? relative : context;
        }

        private SampleInfo GetSample(int containerIndex0Based, SampleInfo sample, ToggleState group)
        {
            // A default SampleInfo means the expression named no sample, so the sample at the
            // context position is used.
            if (sample.Equals(default(SampleInfo)))
            {
                sample = Layout.GetSampleAt(containerIndex0Based, GetPositionIndex0Based(0));
            }
            else if (sample.Group == 0 && group == ToggleState.Enabled)
            {
                var otherTypeId = sample.TypeId;
                var otherGroup = GetGroupInExpressionForOtherGroup(containerIndex0Based);
                sample = new SampleInfo(otherTypeId, otherGroup, default(int?));
            }
            return ValidateSampleType(sample);
        }

        private int GetGroupInExpressionForOtherGroup(int containerIndex0Based)
        {
            // A position index of 0 means there is no position context, and no group can be found.
            if (Context.UPositionIndex == 0)
            {
                throw new NormeRex.Data.Helpers.UserFriendlyMessageException("The function requires a group number or associated position context.");
            }
            return Layout.GetSampleAt(containerIndex0Based, GetPositionIndex0Based(0)).Group;
        }

        private IEnumerable<double> Averages(PositionExpression position)
        {
            // This yields either a single value or nothing when the position is flagged or empty.
            return GetValueOrEmpty(position).AsArrayOrEmpty();
        }
    }
}
