/*
 * Propagates settings down chains of transforms that are linked by matrix ids: a transform whose
 * first input id equals another's first output id is that transform's child. GetFullTransformChain
 * collects the selected transform and its descendants level by level through GetChildTransforms,
 * skipping classes listed in NonChangeableTransforms. The public methods then rewrite either the
 * X-axis data in each chained transform's settings or the sample-table replicates of each chained
 * output matrix. The values come from the parent, a matrix, or factory defaults. No state is kept
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.EditorControl.AnalysisExtensions;
using NormeRex.PlugIns;

namespace NormeRex.MatrixTransform.EditorControl.Helpers
{
    internal static class TransformChainHelper
    {
        /// <summary>
        /// Sets XAxisData on the selected transform and its changeable descendants. The value is
        /// copied from the parent transform when one exists, otherwise derived from the selected
        /// transform's input matrix.
        /// </summary>
        public static void UpdateXAxisInTransformChain(
            MatrixTransformAnalysis mtaModel,
            IMatrixCollection assayMatrices,
            int transformIndex)
        {
            // transformIndex must be a valid index, and every transform touched needs at least one
            // input and one output matrix, or First() throws.
            var selectedTransform = mtaModel.Transforms.Transform[transformIndex];
            var selectedTransformFirstInputMatrixId =
                selectedTransform.Matrices.Input.First().Id;

            // The parent is the first other transform whose first output feeds the selected
            // transform's first input, or null if there is none.
            var parentTransform = mtaModel.Transforms.Transform
                .Where(x => x != selectedTransform)
                .Where(x => x.Matrices.Output.First().Id == selectedTransformFirstInputMatrixId)
                .FirstOrDefault();

            var transformChain = GetFullTransformChain(mtaModel, selectedTransform,
                MatrixTransformAnalysisExtensions.NonChangeableTransforms)
                .Where(
                    x =>
                    {
                        var firstMatrix =
                            assayMatrices.FirstOrDefault(
                                m => m.Id == x.Matrices.Input.First().Id);

                        // Transforms fed by an Endpoint or Text matrix, or by a numeric-field
                        // matrix, are dropped from the chain. A transform whose input matrix is
                        // not in assayMatrices is kept.
                        if (firstMatrix != null &&
                            (firstMatrix.Type == MatrixType.Endpoint ||
                             firstMatrix.Type == MatrixType.Text ||
                             firstMatrix.FieldType == MatrixFieldType.Numeric))
                        {
                            return false;
                        }

                        return true;
                    }
                )
                .ToList();

            // The parent's value wins only when something is left in the chain. An empty chain
            // falls through to a ForEach that does nothing.
            if (parentTransform != null &&
                transformChain.Any())
            {
                transformChain.ForEach(
                    x =>
                    {
                        // Because item is dynamic, XAxisData is bound at run time, so a settings
                        // type without that member fails only when this line runs.
                        dynamic item = x.Settings.Item;
                        dynamic parentItem = parentTransform.Settings.Item;
                        item.XAxisData = parentItem.XAxisData;
                    }
                );

                return;
            }

            transformChain.ForEach(
                x =>
                {
                    dynamic item = x.Settings.Item;
                    // The lookup uses the selected transform's input for every chain member, so
                    // each one gets the same value. Nothing is thrown when the chain is empty.
                    var inputMatrix =
                        assayMatrices.FirstOrDefault(m => m.Id == selectedTransformFirstInputMatrixId);

                    if (inputMatrix == null)
                        throw new ArgumentNullException("Cannot restore default settings for X Axis data.");

                    // A numeric X-axis definition, or a Cages or MatrixCsv matrix, gives Value;
                    // any other matrix gives Index.
                    XYReductionAxisDataType axisDataType =
                        inputMatrix.GetDefinition().XAxisType == AxisType.Numeric ||
                        inputMatrix.Type == MatrixType.Cages ||
                        inputMatrix.Type == MatrixType.MatrixCsv
                            ? XYReductionAxisDataType.Value
                            : XYReductionAxisDataType.Index;

                    item.XAxisData = axisDataType;
                }
            );
        }

        /// <summary>
        /// Pushes SampleTableReplicates down the chain after a matrix id changes from oldId.
        /// </summary>
        public static void UpdateInTransformsChain(MatrixTransformAnalysis mtaModel,
            int transformIndex, string oldId)
        {
            var selectedTransform = mtaModel.Transforms.Transform[transformIndex];
            var selectedTransformFirstInputMatrixId =
                selectedTransform.Matrices.Input.First().Id;

            var selectedTransformOutputMatrixId =
                selectedTransform.Matrices.Output.First().Id;

            // True when another transform's first output still carries the old id.
            var haveNextTransform =
                mtaModel.Transforms.Transform
                    .Where(x => x != selectedTransform)
                    .Any(x => x.Matrices.Output.First().Id == oldId);

            var parentTransform = mtaModel.Transforms.Transform
                .Where(x => x != selectedTransform)
                .Where(x => x.Matrices.Output.First().Id == selectedTransformFirstInputMatrixId)
                .FirstOrDefault();

            var isSelectedTransform1stInputMatrix =
                selectedTransformFirstInputMatrixId == oldId;

            // This returns whenever parentTransform is null, so the code below runs only when a
            // parent exists and either oldId was the selected transform's first input or another
            // transform outputs oldId.
            if (
                (parentTransform == null || !isSelectedTransform1stInputMatrix) &&
                (!haveNextTransform || parentTransform == null))
            {
                return;
            }

            var transformChain = GetFullTransformChain(mtaModel, selectedTransform,
                MatrixTransformAnalysisExtensions.NonChangeableTransforms);

            MatrixReportContents parentMatrixSettings;
            // The parent output matrix's report contents are the source when the changed id was
            // the selected transform's input.
            if (parentTransform != null && isSelectedTransform1stInputMatrix)
            {
                var parentMatrixSettingsModel =
                    mtaModel.Matrices.FirstOrDefault(
                        x => x.Id == parentTransform.Matrices.Output.First().Id);

                parentMatrixSettings = parentMatrixSettingsModel == null
                    ? null
                    : parentMatrixSettingsModel.ReportContents;
            }
            else if (haveNextTransform && parentTransform == null)
            {
                // Fresh report contents for the selected transform's class act as the source in
                // this branch.
                parentMatrixSettings =
                    MatrixTransformAnalysisFactory.CreateMatrixReportContents(selectedTransform.ClassName);
            }
            else
            {
                // Otherwise the selected transform's own output matrix supplies the values.
                var parentMatrixSettingsModel =
                    mtaModel.Matrices.FirstOrDefault(
                        x => x.Id == selectedTransformOutputMatrixId);

                parentMatrixSettings = parentMatrixSettingsModel == null
                    ? null
                    : parentMatrixSettingsModel.ReportContents;
            }

            // A source matrix that is missing from mtaModel.Matrices leaves parentMatrixSettings
            // null. In that case each chained output is reset to defaults for its own class
            // instead.
            if (parentMatrixSettings != null)
            {
                transformChain.ForEach(
                    x =>
                    {
                        UpdateInMatrix(mtaModel, x.Matrices.Output.First().Id, parentMatrixSettings);
                    }
                );

                return;
            }

            transformChain.ForEach(
                x =>
                {
                    UpdateInMatrix(mtaModel, x.Matrices.Output.First().Id,
                        MatrixTransformAnalysisFactory.CreateMatrixReportContents(x.ClassName));
                }
            );
        }

        /// <summary>
        /// Returns the selected transform, when allowed, followed by descendants in breadth order.
        /// A null selection gives an empty list.
        /// </summary>
        private static List<Transform> GetFullTransformChain(
            MatrixTransformAnalysis mtaModel,
            Transform selectedTransform,
            IReadOnlyList<ClassName> nonChangableTransforms = null)
        {
            if (selectedTransform == null) return Enumerable.Empty<Transform>().ToList();

            var selectedTransformOutputMatrixSettings =
                selectedTransform.Matrices.Output.First();

            var transformChain = new List<Transform>();

            // The selected transform is added only when a list is passed and its class is not in
            // it. Descendants are always filtered against the static NonChangeableTransforms, not
            // this parameter.
            if (nonChangableTransforms != null &&
                !nonChangableTransforms.Contains(selectedTransform.ClassName))
                transformChain.Add(selectedTransform);

            var childTransforms = mtaModel.Transforms.Transform
                .Where(x => x.Matrices.Input.First().Id == selectedTransformOutputMatrixSettings.Id &&
                            !MatrixTransformAnalysisExtensions.NonChangeableTransforms.Contains(x.ClassName))
                .ToList();

            transformChain.AddRange(childTransforms);

            var selectedTransforms = new List<Transform>();
            selectedTransforms.AddRange(childTransforms);

            // The pass count is capped at the number of transforms, so a cycle of matrix ids stops
            // instead of looping forever. A transform reachable by more than one path is added
            // once for each path.
            for (var i = 0; i < mtaModel.Transforms.Transform.Count(); ++i)
            {
                var nextTransforms = GetChildTransforms(mtaModel, selectedTransforms);
                if (!nextTransforms.Any()) break;

                transformChain.AddRange(nextTransforms);

                selectedTransforms = nextTransforms
                    .Select(x => x)
                    .ToList();
            }

            return transformChain;
        }

        /// <summary>
        /// Copies only SampleTableReplicates. An id with no matching matrix is ignored, and
        /// parentMatrixSettings is dereferenced without a null check.
        /// </summary>
        private static void UpdateInMatrix(MatrixTransformAnalysis mtaModel,
            string id, MatrixReportContents parentMatrixSettings)
        {
            var matrixSettings =
                mtaModel.Matrices.FirstOrDefault(x => x.Id == id);

            if (matrixSettings != null)
                matrixSettings.ReportContents.SampleTableReplicates = parentMatrixSettings.SampleTableReplicates;
        }

        /// <summary>
        /// Gathers the changeable transforms fed by the first output of each given transform, in
        /// the order the inputs are given.
        /// </summary>
        private static List<Transform> GetChildTransforms(MatrixTransformAnalysis mtaModel,
            IEnumerable<Transform> transforms)
        {
            var childTransforms = new List<Transform>();

            foreach (var transform in transforms)
            {
                childTransforms.AddRange(
                    mtaModel.Transforms.Transform
                        .Where(x => x.Matrices.Input.First().Id == transform.Matrices.Output.First().Id &&
                                    !MatrixTransformAnalysisExtensions.NonChangeableTransforms.Contains(x.ClassName))
                );
            }

            return childTransforms;
        }
    }
}
