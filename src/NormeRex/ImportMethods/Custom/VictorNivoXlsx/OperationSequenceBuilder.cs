/*
 * Turns the nodes read from the plate and well sheets into ImportOperations. Nodes are first put
 * into one sequence: interleaved for plate-stacker files, otherwise combined with plate nodes
 * first. The sequence is split into groups by the most recent ContainerNode. Within each group,
 * definition and data-start pairs become operations, repeats of a kinetic matrix are merged into
 * cycles, and each result is tagged with its group's ContainerData. Null arguments throw at once,
 * but grouping and merging run only when the result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Cells;
using NormeRex.Data.Import;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    internal class OperationSequenceBuilder
    {
        public static IEnumerable<ImportOperation> Build(
            IEnumerable<NodeBase> plateNodes, IEnumerable<NodeBase> wellNodes)
        {
            return new OperationSequenceBuilder(plateNodes, wellNodes).Build();
        }

        private List<NodeBase> PlateNodes { get; }
        private List<NodeBase> WellNodes { get; }

        private OperationSequenceBuilder(IEnumerable<NodeBase> plateNodes, IEnumerable<NodeBase> wellNodes)
        {
            if (plateNodes == null)
            {
                throw new ArgumentNullException(nameof(plateNodes));
            }

            if (wellNodes == null)
            {
                throw new ArgumentNullException(nameof(wellNodes));
            }

            PlateNodes = plateNodes.ToList();
            WellNodes = wellNodes.ToList();
        }

        private IEnumerable<ImportOperation> Build()
        {
            var nodes = SortNodes();
            var containers = GetContainers(nodes);

            foreach (var item in containers)
            {
                var containerData = item.Key;

                var operations = MergeIntoOperations(item.Value);
                operations = MergeKineticOperations(operations);

                foreach (var operation in operations)
                {
                    operation.ContainerData = containerData;
                    yield return operation;
                }
            }
        }

        private IEnumerable<NodeBase> SortNodes()
        {
            if (IsPlateStacker())
            {
                return SortPlateStackerNodes();
            }

            return SortNodesByDefault();
        }

        /// <summary>
        /// True when every plate node is a ContainerNode and the well sheet has exactly one
        /// definition node and one data-start node per container. With no plate nodes, it is also
        /// true when the well sheet has neither kind.
        /// </summary>
        private bool IsPlateStacker()
        {
            if (PlateNodes.All(n => n is ContainerNode))
            {
                if (PlateNodes.Count == WellNodes.Count(n => n is OperationDefinitionNode))
                {
                    return PlateNodes.Count == WellNodes.Count(n => n is OperationDataStartNode);
                }
            }

            return false;
        }

        /// <summary>
        /// Container i takes well nodes 2i and 2i+1, so the second container takes well nodes 2 and
        /// 3.
        /// </summary>
        private IEnumerable<NodeBase> SortPlateStackerNodes()
        {
            for (int i = 0; i < PlateNodes.Count; i++)
            {
                yield return PlateNodes[i];
                yield return WellNodes[2 * i];
                yield return WellNodes[2 * i + 1]; // OperationDataStartNode always follows matrix definition
            }
        }

        private IEnumerable<NodeBase> SortNodesByDefault()
        {
            // Union keeps plate nodes first, then well nodes, and drops any node already yielded.
            return PlateNodes.Union(WellNodes);
        }

        /// <summary>
        /// Nodes that come before the first ContainerNode go under ContainerData.Undefined. A
        /// ContainerData seen again, by dictionary equality, adds to its existing list instead of
        /// starting a new one.
        /// </summary>
        private static Dictionary<ContainerData, List<NodeBase>> GetContainers(IEnumerable<NodeBase> nodes)
        {
            var containers = new Dictionary<ContainerData, List<NodeBase>>();

            var containerData = ContainerData.Undefined;
            foreach (var node in nodes)
            {
                if (node is ContainerNode containerNode)
                {
                    containerData = containerNode.ContainerData;
                    continue;
                }

                if (!containers.ContainsKey(containerData))
                {
                    containers[containerData] = new List<NodeBase>();
                }

                containers[containerData].Add(node);
            }

            return containers;
        }

        /// <summary>
        /// Each operation is compared with those already kept. A match by IsSameKineticMatrix
        /// appends the new operation's Start to the earlier one as a cycle and drops the new one,
        /// so three repeats of one kinetic matrix become one operation with two appended cycles.
        /// </summary>
        private static IReadOnlyList<ImportOperation> MergeKineticOperations(IEnumerable<ImportOperation> operations)
        {
            var result = new List<ImportOperation>();

            foreach (var operation in operations)
            {
                var previous = result.FirstOrDefault(o => o.IsSameKineticMatrix(operation));

                if (previous == null)
                {
                    result.Add(operation);
                }
                else
                {
                    previous.AppendCycle(operation.Start);
                }
            }

            return result;
        }

        /// <summary>
        /// Nodes must alternate as definition, then data start. An odd count, or a pair in the
        /// wrong order, throws. Each operation's DataRows run from the definition's start row to
        /// the data start's start row.
        /// </summary>
        private static IEnumerable<ImportOperation> MergeIntoOperations(IReadOnlyList<NodeBase> matrices)
        {
            // when there are not data rows below, pattern match is not in place for last node in the worksheet.
            if (matrices.Count % 2 > 0)
            {
                ThrowMatrixNotListed();
            }

            for (int i = 0; i < matrices.Count / 2; i++)
            {
                var definition = matrices[2 * i] as OperationDefinitionNode;
                var start = matrices[2 * i + 1] as OperationDataStartNode;
                if (definition == null || start == null)
                {
                    ThrowMatrixNotListed();
                }

                var dataRows = new DataRows(definition.StartRow, start.StartRow);

                var operation = new ImportOperation(definition.Details, dataRows)
                {
                    OperationOrder = definition.Order,
                    MatrixName = definition.MatrixName,
                    IsPlateData = definition.SheetType == WorksheetType.Plate
                };

                yield return operation;
            }
        }

        private static void ThrowMatrixNotListed()
        {
            throw new Exception("Each matrix definition must be followed by the data.");
        }
    }
}
