using NormeRex.Common;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.EditorControl.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.MatrixTransform.EditorControl
{
    /// <summary>
    /// Utility class used to update matrix ids after inserting/removing new transformations
    /// </summary>
    class TransformMatrixCorrector
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TransformMatrixCorrector"/> class.
        /// </summary>
        /// <param name="mtaModel">The mta model.</param>
        /// <exception cref="System.ArgumentNullException">mtaModel</exception>
        public TransformMatrixCorrector(MatrixTransformAnalysis mtaModel)
        {
            MtaModel = mtaModel ?? throw new ArgumentNullException(nameof(mtaModel));
        }

        private MatrixTransformAnalysis MtaModel { get; }

        /// <summary>
        /// Updates matrix ids of all rows below, after adding new transformation and updates all places that refer
        /// to those ids 
        /// </summary>
        /// <param name="transformInsertPosition">The position of inserted transformation counting from top.</param>
        public IReadOnlyList<MatrixIdChange> Correct(int transformInsertPosition)
        {
            // Inserting at the end shifts nothing, so no matrix ids change and the model is left
            // untouched.
            if (transformInsertPosition == MtaModel.Transforms.Transform.Length)
            {
                return Array.Empty<MatrixIdChange>();
            }

            var correctedMatrixIds = GetMatrixCorrectedIds(transformInsertPosition);

            // Transform inputs and outputs, settings and report-related entries all receive the
            // same change list so references stay consistent with the renamed outputs.
            CorrectTransformsMatrixIds(correctedMatrixIds);
            CorrectMatrixIds(correctedMatrixIds);
            CorrectMatrixNamesInReport(correctedMatrixIds);

            return correctedMatrixIds;
        }

        /// <summary>
        /// Gets the matrix corrected ids starting from specified item
        /// </summary>
        /// <param name="transformInsertPosition">The item index.</param>
        private IReadOnlyList<MatrixIdChange> GetMatrixCorrectedIds(int transformInsertPosition)
        {
            // New numbering starts after the count of all output matrices of the transforms above
            // the insert position. For example, if the first two transforms have 2 and 3 outputs
            // and the insert position is 2, the first shifted matrix gets generated index 5.
            var last = MtaModel.Transforms.Transform.Take(transformInsertPosition).SelectMany(t => t.Matrices.Output).Count();

            var result = new List<MatrixIdChange>();

            // Every output below the insert position gets a change entry, including the inserted
            // transform's own outputs, in top-to-bottom order with consecutive indexes.
            foreach (var outputMatrix in MtaModel.Transforms.Transform.Skip(transformInsertPosition).SelectMany(x => x.Matrices.Output))
            {
                result.Add(new MatrixIdChange(outputMatrix.Id, TransformInformationHelper.GenerateCalcMatrixId(last)));
                last++;
            }

            return result;
        }

        /// <summary>
        /// Updates the matrix ids in all transformations
        /// </summary>
        /// <param name="correctedMatrixIds">The corrected matrix ids.</param>
        private void CorrectTransformsMatrixIds(IReadOnlyList<MatrixIdChange> correctedMatrixIds)
        {
            foreach (var transform in MtaModel.Transforms.Transform)
            {
                CorrectTransformInputMatrixIds(transform, correctedMatrixIds);
                CorrectTransformOutputMatrixIds(transform, correctedMatrixIds);
            }
        }

        /// <summary>
        /// Corrects the transform input matrix ids.
        /// </summary>
        /// <param name="transform">The transform.</param>
        /// <param name="correctedMatrixIds">The corrected matrix ids.</param>
        private void CorrectTransformInputMatrixIds(Transform transform, IReadOnlyList<MatrixIdChange> correctedMatrixIds)
        {
            foreach (var input in transform.Matrices.Input)
            {
                // Inputs whose id is not in the change list keep their id, such as references to
                // matrices above the insert position.
                var correctedMatrixId = correctedMatrixIds.FirstOrDefault(x => x.OldId.Equals(input.Id));

                input.Id = correctedMatrixId?.NewId ?? input.Id;
            }
        }

        /// <summary>
        /// Corrects the transform output matrix ids.
        /// </summary>
        /// <param name="transform">The transform.</param>
        /// <param name="correctedMatrixIds">The corrected matrix ids.</param>
        private void CorrectTransformOutputMatrixIds(Transform transform, IReadOnlyList<MatrixIdChange> correctedMatrixIds)
        {
            foreach (var outputMatrix in transform.Matrices.Output)
            {
                var correctedMatrixId = correctedMatrixIds.FirstOrDefault(x => x.OldId.Equals(outputMatrix.Id));

                if (correctedMatrixId != null)
                {
                    // Only names still equal to their id count as default names and follow the new
                    // id; a name the user changed is kept.
                    if (outputMatrix.Name == outputMatrix.Id)
                    {
                        outputMatrix.Name = correctedMatrixId.NewId;
                    }

                    // The id changes after the name check, which compares against the old id.
                    outputMatrix.Id = correctedMatrixId.NewId;
                }
            }
        }

        /// <summary>
        /// Updates the default ids settings part
        /// </summary>
        /// <param name="correctedMatrixIds">The corrected matrix ids.</param>
        private void CorrectMatrixIds(IReadOnlyList<MatrixIdChange> correctedMatrixIds)
        {
            foreach (var m in MtaModel.Matrices)
            {
                CorrectMatrixId(m, correctedMatrixIds);
            }
        }

        private void CorrectMatrixId(MatrixSettings matrixSettings, IReadOnlyList<MatrixIdChange> correctedMatrixIds)
        {
            MatrixIdChange item = correctedMatrixIds.FirstOrDefault(x => x.OldId.Equals(matrixSettings.Id));

            // Settings without a matching change keep their id.
            matrixSettings.Id = item?.NewId ?? matrixSettings.Id;
        }

        /// <summary>
        /// Updates the report names
        /// </summary>
        /// <param name="updateMatrixIds">The update matrix ids.</param>
        private void CorrectMatrixNamesInReport(IReadOnlyList<MatrixIdChange> updateMatrixIds)
        {
            // Rules are applied with the highest new id first, each item changing at most once;
            // together with the exclusion in CorrectCalculatedMatrixIdsInTableItems this keeps
            // chained renames from cascading.
            var updateRules = updateMatrixIds.OrderByDescending(m => m.NewId).ToArray();

            // Each collection gets its own record of corrected items, so exclusion applies only
            // within one collection.
            CorrectItems(MtaModel.EvaluationTables?.SelectMany(e => e.Evaluation), updateRules);
            CorrectItems(MtaModel.ValidationTables?.SelectMany(c => c.Condition), updateRules);
            CorrectItems(MtaModel.Report?.Items?.OfType<IHasMatrixId>(), updateRules);
            CorrectItems(MtaModel.AdviceTables?.SelectMany(t => t.Condition), updateRules);
        }

        /// <summary>
        /// Corrects the calculated matrix ids in report.
        /// </summary>
        /// <param name="toUpdate">To correct.</param>
        /// <param name="updateRules">The update rules.</param>
        private void CorrectItems(IEnumerable<IHasMatrixId> toUpdate, IReadOnlyList<MatrixIdChange> updateRules)
        {
            var correctedList = new List<IHasMatrixId>();

            // One shared list for each collection records items already corrected, across all
            // rules.
            updateRules.ForEach(r => CorrectCalculatedMatrixIdsInTableItems(toUpdate, r.OldId, r.NewId, correctedList));
        }

        /// <summary>
        /// Corrects the calculated matrix ids in table items.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="oldId">The old id.</param>
        /// <param name="newId">The new id.</param>
        /// <param name="updatedMatrices">The updated matrices.</param>
        private void CorrectCalculatedMatrixIdsInTableItems(IEnumerable<IHasMatrixId> items, string oldId, string newId, List<IHasMatrixId> updatedMatrices)
        {
            // Tables or report items may be absent; a null collection is skipped.
            if (items == null) { return; }

            // Items already renamed under an earlier rule are excluded, so an id that becomes
            // another rule's old id is not renamed a second time. A matrix renumbered from the old
            // id of another changed matrix would otherwise be caught by both rules.
            var toCorrect = items.Except(updatedMatrices).Where(item => string.Equals(item.MatrixId, oldId)).ToArray();

            toCorrect.ForEach(i => i.MatrixId = newId);

            updatedMatrices.AddRange(toCorrect);
        }

    }
}
