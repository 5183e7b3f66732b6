/*
 * Builds an EvaluationResults record from a processor's calculated containers and an analysis
 * step's outputs. Transform variables, property values and uncalculated expressions are copied
 * field by field into arrays, the containers are formatted as raw data, and the assay is passed
 * through unchanged. Flags are gathered in two passes: a walk over every matrix records flagged
 * positions and flagged points as 1-based numbers, then CreateFlagged walks the same containers
 * again in order, finds each matrix's record and emits comma-joined strings. No state is kept
 * between calls; the static methods share only the arguments they pass to each other.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Pmc;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using assay = NormeRex.Data.Xml.assay;

// ReSharper disable once CheckNamespace
namespace NormeRex.Analysis.Core {
    public static class EvaluationResultsHelper
    {
        public static EvaluationResults GetEvaluationResults(IProcessorData processorData, AnalysisOutputs transformOutputs)
        {
            var calculatedContainers = processorData.GetCalculatedContainers();
            // Flags come from the same container set that is formatted into RawData below, so the
            // container and matrix numbers in Flagged refer to those containers.
            var flagged = GetFlagged(calculatedContainers);
            var variables = transformOutputs.AnalysisVariables.Select(v => new EvaluationResultsVariable
            {
                Value = v.Value,
                ContainerIndex = v.UContainerIndex,
                ReferenceName = v.ReferenceName,
                MatrixIndex = v.UMatrixIndex
            }).ToArray();
            var values = transformOutputs.TransformProperties.Select(v => new EvaluationResultsValue
            {
                Value = v.Value,
                ContainerIndex = v.ContainerIndex,
                Name = v.Name,
                MatrixIndex = v.MatrixIndex,
                TransformIndex = v.TransformIndex
            }).ToArray();
            // When UMatrixIndex is null, UMatrixIndex becomes 0 and UMatrixIndexSpecified is
            // false, which is how a missing index is told apart from a real index 0.
            var expressions = transformOutputs.UncalculatedExpressions.Select(e => new EvaluationResultsExpression
            {
                ZExpressionIndex = e.ZExpressionIndex,
                ExpressionType = e.Type,
                Placeholder = e.Placeholder,
                UContainerIndex = e.UContainerIndex,
                TableId = e.TableId,
                UMatrixIndexSpecified = e.UMatrixIndex.HasValue,
                UMatrixIndex = e.UMatrixIndex.GetValueOrDefault()
            }).ToArray();

            var containers = calculatedContainers.Format(processorData.GetCalculatedMeasurements(), false);
            var resultsAssay = processorData.Assay;

            return new EvaluationResults {
                Flagged = flagged,
                RawData = containers,
                Assay = resultsAssay,
                TransformOutputVariables = variables,
                TransformOutputValues = values,
                UncalculatedExpressions = expressions
            };
        }

        private static EvaluationResultsFlagged GetFlagged(Containers<double> containers)
        {
            // SelectMany supplies the zero-based container index, and every matrix yields a
            // FlaggedMatrix even when nothing in it is flagged, so the list holds one entry per
            // matrix.
            return CreateFlagged(
                containers.SelectMany((c, i) => ContainerHasFlags(c, i)).ToList(),
                containers
            );
        }

        /// <summary>
        /// Goes through the matrices of a container to collect their flags.
        /// </summary>
        private static IEnumerable<FlaggedMatrix> ContainerHasFlags(IContainer containers, int containerIndex)
        {
            for (var matrixIndex = 0; matrixIndex < containers.Count; matrixIndex++) {
                yield return MatrixHasFlags(containers[matrixIndex], containerIndex, matrixIndex);
            }
        }

        /// <summary>
        /// Collects the positions and points of a matrix that have flags set.
        /// </summary>
        private static FlaggedMatrix MatrixHasFlags(IMatrix matrix, int containerIndex, int matrixIndex)
        {
            // Numbers are stored 1-based, e.g. the third matrix of the first container gets
            // Container 1, Matrix 3.
            var ret = new FlaggedMatrix {
                Container = containerIndex + 1,
                Matrix = matrixIndex + 1
            };
            for (var positionIndex = 0; positionIndex < matrix.NumPositions; positionIndex++) {
                var position = matrix[positionIndex];
                if (position.IsFlagged) {
                    ret.Positions.Add(positionIndex + 1);
                }
                // Point flags are checked whether or not the position itself is flagged, so a
                // position can appear in Positions, in Points, in both, or in neither.
                var points = PointHasFlag(position);
                if (points.Any()) {
                    // The key is the 1-based position number; each position is visited once, so
                    // Add never meets a duplicate key.
                    ret.Points.Add(positionIndex + 1, points);
                }
            }
            return ret;
        }

        /// <summary>
        /// Return the point indices in this position that have flags set.
        /// </summary>
        private static IReadOnlyList<int> PointHasFlag(IPosition position) {
            var points = new List<int>();
            // For example, if points 0 and 3 are flagged, the list returned is [1, 4].
            for (var pointIndex = 0; pointIndex < position.NumPoints; pointIndex++) {
                if (position[pointIndex].IsFlagged) {
                    points.Add(pointIndex + 1);
                }
            }
            return points;
        }

        private static EvaluationResultsFlagged CreateFlagged(List<FlaggedMatrix> items, Containers<double> breadcrumbs) {
            var positionFlags = new List<EvaluationResultsFlaggedPositions>();
            var pointFlags = new List<EvaluationResultsFlaggedPoints>();
            // The breadcrumbs are the containers that produced items, so the 1-based container and
            // matrix numbers computed here match the FlaggedMatrix records. The FirstOrDefault
            // lookup scans the whole list for each matrix.
            for (var i = 0; i < breadcrumbs.Count; i++) {
                var breadcrumb = breadcrumbs[i];
                var container = (uint)i + 1;
                for (var j = 0; j < breadcrumb.Count; j++) {
                    var flaggedMatrix = items.FirstOrDefault(x => x.Container == container && x.Matrix == j + 1);
                    if (flaggedMatrix == null) {
                        continue;
                    }
                    if (flaggedMatrix.Positions.Any()) {
                        var thisPositionFlagged = new EvaluationResultsFlaggedPositions {
                            Container = (int)container,
                            ContainerSpecified = container > 1,
                            Matrix = j + 1,
                            MatrixSpecified = j + 1 > 1,
                            Value = string.Join(",", flaggedMatrix.Positions)
                        };
                        positionFlags.Add(thisPositionFlagged);
                    }
                    if (flaggedMatrix.Points.Any()) {
                        foreach (var flg in flaggedMatrix.Points) {
                            if (!flg.Value.Any()) {
                                continue;
                            }
                            var thisPointFlagged = new EvaluationResultsFlaggedPoints {
                                Container = (int) container,
                                ContainerSpecified = container > 1,
                                Matrix = j + 1,
                                MatrixSpecified = j + 1 > 1,
                                PosId = flg.Key,
                                Points = string.Join(",", flg.Value)
                            };
                            pointFlags.Add(thisPointFlagged);
                        }
                    }
                }
            }
            return new EvaluationResultsFlagged {
                Points = pointFlags.ToArray(),
                Positions = positionFlags.ToArray()
            };
        }

        /// <summary>
        /// Holds the flags of one matrix, with 1-based container and matrix numbers; Points maps a
        /// position number to its flagged point numbers.
        /// </summary>
        private class FlaggedMatrix {
            public int Container { get; set; }

            public int Matrix { get; set; }

            public List<int> Positions { get; set; } = new List<int>();

            public Dictionary<int, IReadOnlyList<int>> Points { get; set; } = new Dictionary<int, IReadOnlyList<int>>();
        }
    }
}
