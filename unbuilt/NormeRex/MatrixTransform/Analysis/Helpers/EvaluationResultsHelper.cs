/*
 * Packs an analysis run into an EvaluationResults object. It holds the flagged positions and
 * points from the endpoint and kinetics matrices, the containers formatted as container sets, the
 * assay serialized to a string, and the transform output variables and values copied one to one.
 * Only AnalysisProcessorData is handled; any other processor data gives null. Flags are collected
 * in two passes. The first walks containers and matrices and builds a one-based FlagsInfo per
 * matrix. The second walks the same layout again and turns each FlagsInfo into position and point
 * records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.ProcessorData;

namespace NormeRex.MatrixTransform.Analysis.Helpers
{
    public static class EvaluationResultsHelper
    {
        /// <summary>
        /// The type test is false for null as well as for other processor types, so both return
        /// null.
        /// </summary>
        public static EvaluationResults GetEvaluationResults(IProcessorData processorData, TransformOutputData transformOutputData)
        {
            if (processorData is AnalysisProcessorData)
            {
                return GetEvaluationResultsPrivate((AnalysisProcessorData)processorData, transformOutputData);
            }
            return null;
        }

        private static EvaluationResults GetEvaluationResultsPrivate(
            AnalysisProcessorData processorData, TransformOutputData transformOutputData)
        {
            var flagged = GetFlaggedInfoModel(processorData.Containers);
            var tovs = GetTovs(transformOutputData);
            var values = GetValues(transformOutputData);

            var containers = processorData.Containers.Format(processorData.Measurements,
                exportType: Data.Persistence.ExportType.ContainerSets);
            var assay = Data.Persistence.NormeRexObjectSerializer.SerializeToString(processorData.Assay);

            return new EvaluationResults()
                       {
                           Flagged = flagged,
                           Containers = containers, 
                           Assay = assay,
                           TransformOutputVariables = tovs,
                           TransformOutputValues = values
                       };
        }

        /// <summary>
        /// Creates one EvaluationResultsValue per output value, in source order, with each field
        /// copied unchanged.
        /// </summary>
        private static EvaluationResultsValue[] GetValues(TransformOutputData transformOutputData)
        {
            return transformOutputData.TransformOutputValues.Select(
                x =>
                new EvaluationResultsValue
                    {
                        Value = x.Value,
                        ContainerIndex = x.ContainerIndex,
                        Name = x.Name,
                        MatrixIndex = x.MatrixIndex,
                        TransformIndex = x.TransformIndex
                    }).ToArray();
        }

        /// <summary>
        /// Creates one EvaluationResultsVariable per output variable, copying only Value,
        /// ContainerIndex, ReferenceName and MatrixIndex.
        /// </summary>
        private static EvaluationResultsVariable[] GetTovs(TransformOutputData transformOutputData)
        {
            return transformOutputData.TransformOutputVariables.Select(
                x =>
                new EvaluationResultsVariable
                    {
                        Value = x.Value,
                        ContainerIndex = x.ContainerIndex,
                        ReferenceName = x.ReferenceName,
                        MatrixIndex = x.MatrixIndex
                    }).ToArray();
        }


        /// <summary>
        /// Indices are one-based: container i and matrix j become i + 1 and j + 1, so the first
        /// matrix of the second container is (2, 1). Matrices with any other data type get no
        /// entry.
        /// </summary>
        private static EvaluationResultsFlagged GetFlaggedInfoModel(Containers<double> containers)
        {
            var res = new List<FlagsInfo>();


            for (var i = 0; i < containers.Count; i++)
            {
                var circle = containers[i];
                var ucIndex = (uint)(i + 1);

                for (var j = 0; j < circle.Count; j++)
                {
                    var matrix = circle[j];

                    var umIndex = (uint)(j + 1);

                    switch (matrix.DataType)
                    {
                        case MatrixDataType.Endpoint:
                            // Endpoint matrices are cast to Matrix1D and report flagged positions
                            // only. A different concrete type here would throw
                            // InvalidCastException.
                            var epFlagInfo = GetOneBaseFlaggedPositionFromEndpointMatrix((Matrix1D<double>)matrix);
                            epFlagInfo.Container = ucIndex;
                            epFlagInfo.Matrix = umIndex;
                            res.Add(epFlagInfo);
                            break;
                        case MatrixDataType.Kinetics:
                            // Kinetics matrices can be one- or two-dimensional, and they report
                            // both flagged positions and flagged points per position.
                            var kinFlagInfo = GetFlagsInfoFromKinetikMatrix(matrix);
                            kinFlagInfo.Container = ucIndex;
                            kinFlagInfo.Matrix = umIndex;
                            res.Add(kinFlagInfo);
                            break;
                    }
                }
            }

            return ConvertToFlaggedModel(res, containers);
        }

        /// <summary>
        /// Re-walks the same container and matrix layout and looks up each matrix's FlagsInfo by
        /// its one-based pair. FirstOrDefault takes the first match.
        /// </summary>
        private static EvaluationResultsFlagged ConvertToFlaggedModel(List<FlagsInfo> res, Containers<double> containers)
        {
            var posInfo = new List<EvaluationResultsFlaggedPositions>();
            var pointsInfo = new List<EvaluationResultsFlaggedPoints>();

            for (var i = 0; i < containers.Count; i++)
            {
                var circle = containers[i];
                var ucIndex = (uint)(i + 1);

                for (var j = 0; j < circle.Count; j++)
                {
                    var umIndex = (uint)(j + 1);
                    var flags = res.FirstOrDefault(x => x.Container == ucIndex && x.Matrix == umIndex);

                    // Matrices without an entry, such as those with other data types, are skipped.
                    if (flags == null) continue;

                    if (flags.Positions.Any())
                    {
                        // ContainerSpecified and MatrixSpecified are true only for indices above
                        // 1, so container 1 or matrix 1 leaves its flag false. Value joins the
                        // positions with commas, for example "2,5".
                        var p = new EvaluationResultsFlaggedPositions
                        {
                            Container = (int)ucIndex,
                            ContainerSpecified = ucIndex > 1,
                            Matrix = (int)umIndex,
                            MatrixSpecified = umIndex > 1,
                            Value = string.Join(",", flags.Positions)
                        };

                        posInfo.Add(p);
                    }

                    if (flags.Points.Any())
                    {
                        foreach (var point in flags.Points)
                        {
                            // Positions whose point list is empty produce no record.
                            if (!point.Value.Any()) continue;

                            // Creates one record per position that has flagged points. For
                            // example, position 3 with flagged points 1 and 4 gives PosId 3 and
                            // Points "1,4".
                            var item = new EvaluationResultsFlaggedPoints
                                           {
                                               Container = (int)ucIndex,
                                               ContainerSpecified = ucIndex > 1,
                                               Matrix = (int)umIndex,
                                               MatrixSpecified = umIndex > 1,
                                               PosId = (int)point.Key,
                                               Points = string.Join(",", point.Value)
                                           };

                            pointsInfo.Add(item);
                        }
                    }
                }
            }

            return new EvaluationResultsFlagged { Points = pointsInfo.ToArray(), Positions = posInfo.ToArray() };
        }

        #region Get Flagged Info

        /// <summary>
        /// Flag summary for one matrix. Positions lists the one-based indexes of flagged positions.
        /// Points maps a one-based position index to the one-based indexes of its flagged points.
        /// Both start empty so callers can test them with Any.
        /// </summary>
        private class FlagsInfo
        {
            public uint Container { get; set; }
            public uint Matrix { get; set; }
            public List<uint> Positions { get; set; } = new List<uint>();
            public Dictionary<uint, List<uint>> Points { get; set; } = new Dictionary<uint, List<uint>>();
        }

        /// <summary>
        /// Dispatches on the runtime matrix type; any type other than Matrix1D or Matrix2D throws
        /// NotImplementedException.
        /// </summary>
        private static FlagsInfo GetFlagsInfoFromKinetikMatrix(IMatrix<double> matrix)
        {
            switch (matrix)
            {
                case Matrix1D<double> a:
                    return GetFlaggedPointsFromEndpointXyMatrix(a);
                case Matrix2D<double> b:
                    return GetFlaggedPointsFromKineticMatrix(b);
            }

            throw new NotImplementedException("Unsupported type of matrix");
        }

        /// <summary>
        /// A position goes into Positions when it is flagged itself. Its flagged points are
        /// recorded separately, so a position can appear in Points without appearing in Positions,
        /// and the reverse.
        /// </summary>
        private static FlagsInfo GetFlaggedPointsFromKineticMatrix(Matrix2D<double> matrix)
        {
            var info = new FlagsInfo();

            for (var i = 0; i < matrix.Count; i++)
            {
                var pos = matrix[i];
                if (pos.IsFlagged)
                {
                    var p = (uint)(i + 1);
                    info.Positions.Add(p);
                }

                var points = new List<uint>();

                for (var j = 0; j < pos.Count; j++)
                {
                    if (pos[j].IsFlagged)
                    {
                        var p = (uint)(j + 1);
                        points.Add(p);
                    }
                }

                if (points.Any())
                {
                    var p = (uint)(i + 1);
                    info.Points.Add(p, points);
                }
            }

            return info;
        }

        /// <summary>
        /// Same walk as the kinetic version, over a one-dimensional matrix: flagged positions and
        /// per-position flagged points are recorded separately.
        /// </summary>
        private static FlagsInfo GetFlaggedPointsFromEndpointXyMatrix(Matrix1D<double> matrix)
        {
            var info = new FlagsInfo();

            for (var i = 0; i < matrix.Count; i++)
            {
                var pos = matrix[i];
                if (pos.IsFlagged)
                {
                    var p = (uint)(i + 1);
                    info.Positions.Add(p);
                }

                var points = new List<uint>();

                for (var j = 0; j < pos.Count; j++)
                {
                    if (pos[j].IsFlagged)
                    {
                        var p = (uint)(j + 1);
                        points.Add(p);
                    }
                }

                if (points.Any())
                {
                    var p = (uint)(i + 1);
                    info.Points.Add(p, points);
                }
            }

            return info;
        }

        /// <summary>
        /// A position counts as flagged when it has at least one point and either the position or
        /// its first point is flagged. Later points are not examined and no Points entries are
        /// made. Empty positions are skipped before pos[0] is read, so that read stays in range.
        /// </summary>
        private static FlagsInfo GetOneBaseFlaggedPositionFromEndpointMatrix(Matrix1D<double> matrix)
        {
            var info = new FlagsInfo();

            for (var i = 0; i < matrix.Count; i++)
            {
                var pos = matrix[i];
                if (!pos.Any()) continue;

                if (!pos.IsFlagged && !pos[0].IsFlagged) continue;

                var p = (uint)(i + 1);
                info.Positions.Add(p);
            }

            return info;
        }

        #endregion
    }
}
