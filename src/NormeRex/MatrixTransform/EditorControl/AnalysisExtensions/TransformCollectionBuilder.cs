/*
 * Adds and removes transforms in the model's ordered transform array. Insert fills each input with
 * a matrix id chosen by TransformRelevance for that position, gives each output a fresh short
 * GUID, places the transform, then lets TransformsRouter rewire the transform after it. Remove
 * first strips the transform's report content ids from every transform content report, then drops
 * it from the array.
 */
using System;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.EditorControl.AnalysisExtensions
{
    internal class TransformCollectionBuilder
    {
        public TransformCollectionBuilder(MatrixTransformAnalysis mtaModel)
        {
            MtaModel = mtaModel ?? throw new ArgumentNullException(nameof(mtaModel));
        }

        private MatrixTransformAnalysis MtaModel { get; }

        public void Insert(Transform transform, int insertPosition)
        {
            if (transform == null)
                throw new ArgumentNullException(nameof(transform));
            // Negative positions become 0; larger values pass to InsertAt unchanged.
            if (insertPosition < 0)
                insertPosition = 0;

            // Runs before InsertTransform so relevance and IsFirstTransform see the list without
            // the new transform.
            InitializeInputMatrices(transform, insertPosition);
            InitializeOutputMatrices(transform);

            InsertTransform(transform, insertPosition);

            // Runs last: it reads the follower at insertPosition + 1, valid only after insertion.
            UpdateFollowingTransformIfShould(transform, insertPosition);
        }

        public void Remove(Transform transform)
        {
            RemoveTransformReportContentIdsIfShould(transform);

            var transformIndex = Array.IndexOf(MtaModel.Transforms.Transform, transform);
            MtaModel.Transforms.Transform = MtaModel.Transforms.Transform.RemoveAt(transformIndex);
        }

        private void InitializeInputMatrices(Transform transform, int insertPosition)
        {
            for (var i = 0; i < transform.Matrices.Input.Length; i++)
            {
                // Candidates are fetched per input index, since relevance can differ by slot.
                var relevantMatricesIds     = GetRelevantMatricesIds(transform.ClassName, insertPosition, i);
                // Takes candidates from the end so the last inputs align with the last candidates:
                // 3 candidates and 2 inputs give indexes 1 and 2; 1 candidate and 2 inputs gives
                // -1, clamped to 0, then 0, so both share it.
                var relevantMatricesIndex   = relevantMatricesIds.Length - transform.Matrices.Input.Length + i;
                transform.Matrices.Input[i] = new InputMatrix {Id = relevantMatricesIds[Math.Max(relevantMatricesIndex, 0)]};
            }
        }

        private void InitializeOutputMatrices(Transform transform)
        {
            for (var i = 0; i < transform.Matrices.Output.Length; i++)
            {
                var matrixGuid    = ShortGuid.NewGuid().ToString();
                var expectedName  = GetTransformOutputMatrixName(transform, i);
                // Only the first transform of its class gets the default name; otherwise, or with
                // no default defined, the name is the GUID, matching the id.
                var matrixName    = expectedName ?? matrixGuid;
                transform.Matrices.Output[i] = MatrixTransformAnalysisFactory.CreateMatrix(matrixGuid, matrixName);
            }
        }

        private string[] GetRelevantMatricesIds(ClassName className, int insertPosition, int zInputMatrixIndex)
        {
            var relevantMatricesIds = TransformRelevance.GetRelevantMatricesForTransform(MtaModel, className, insertPosition, zInputMatrixIndex).ToArray();

            // With no candidate the insert aborts before the transform is added to the array.
            if (!relevantMatricesIds.Any())
                throw new InvalidOperationException(
                    string.Format("Input transform \"{0}\" doesn't have a suitable input matrix", className));

            return relevantMatricesIds;
        }

        private string GetTransformOutputMatrixName(Transform transform, int outputIndex)
        {
            if (!IsFirstTransform(transform.ClassName))
                return null;

            return GetDefaultName(transform.ClassName, outputIndex);
        }

        /// <summary>
        /// True when the model has no transform array yet or none of this class.
        /// </summary>
        private bool IsFirstTransform(ClassName className) =>
            MtaModel.Transforms?.Transform == null ||
            MtaModel.Transforms?.Transform?.Count(t => t.ClassName == className) == 0;

        private string GetDefaultName(ClassName className, int outputIndex)
        {
            var definedOutputName = TransformInformationHelper.GetTransformInformation(className).DefaultOutputMatrixName;
            return definedOutputName?[outputIndex];
        }

        private void InsertTransform(Transform transform, int insertPosition)
        {
            if (MtaModel.Transforms?.Transform == null)
                MtaModel.Transforms = new MatrixTransformAnalysisTransforms();
            MtaModel.Transforms.Transform = MtaModel.Transforms.Transform.InsertAt(transform, insertPosition);
        }

        private void UpdateFollowingTransformIfShould(Transform insertedTransform, int insertPosition)
        {
            // When the inserted transform is last, nothing follows it, so nothing needs rerouting.
            if (MtaModel.Transforms.Transform.Last() == insertedTransform)
                return;

            var followingTransform = MtaModel.Transforms.Transform.ElementAt(insertPosition + 1);
            var transformsRouter = new TransformsRouter(insertedTransform, followingTransform);
            transformsRouter.RouteInputs();
        }

        private void RemoveTransformReportContentIdsIfShould(Transform transform)
        {
            if (!transform.HasReportContent())
                return;

            var reportContentIds = transform.ReportContent.Item.Select(item => item.Id);

            foreach (TransformContentReport childReport in MtaModel.GetTransformContentReportItems())
            {
                // Keeps content entries whose ItemId isn't one of the removed transform's item
                // ids; null Content becomes an empty array.
                childReport.Content = childReport.Content
                    ?.Where(c => !reportContentIds.Contains(c.ItemId))
                    .ToArray() ?? Array.Empty<TransformContentReportContent>();
            }
        }
    }
}
