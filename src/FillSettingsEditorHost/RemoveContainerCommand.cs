using System.Collections.Generic;
using System.Linq;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Desktop.Controls.LayoutEditor.UndoRedo;

namespace FillSettingsEditorHost
{
    /// <summary>
    /// Implements an <see cref="ICommand{TInput}"/> that removes a specified container from a layout pane.
    /// </summary>
    internal class RemoveContainerCommand : IContainerCommand<Layout>, ICommand<Layout>
    {
        /// <summary>
        /// Specifies the container to delete.
        /// </summary>
        private Container containersToRemove;

        /// <summary>
        /// The curves to update.
        /// </summary>
        private IReadOnlyList<CurveData> OldCurveData;

        /// <summary>
        /// The updated curves.
        /// </summary>
        private IReadOnlyList<CurveData> NewCurveData;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveContainerCommand"/> class.
        /// </summary>
        /// <param name="containerIndex">The index of the container to delete.</param>
        public RemoveContainerCommand(int containerIndex)
        {
            ContainerIndex = containerIndex;
        }

        /// <summary>
        /// Gets the index of the container to remove.
        /// </summary>
        /// <value>
        /// The index of the container to remove.
        /// </value>
        public int ContainerIndex { get; }

        /// <summary>
        /// Deletes the container specified by the <see cref="ContainerIndex"/> property from the layout.
        /// </summary>
        /// <param name="layout">The layout to update.</param>
        public void Do(Layout layout)
        {
            // Keep the removed instance so Undo reinserts the same object at the same index.
            containersToRemove = layout.Containers[ContainerIndex];

            // Removal happens before the curve snapshots, so both lists describe the shortened
            // layout and their indices match the containers that remain after this step.
            layout.Containers.RemoveAt(ContainerIndex);

            // Save the curves before and after the change for reinstating when Undo is performed
            OldCurveData = RetrieveCurve(layout).ToList();
            // ToList forces both iterators to run now. Deferred enumeration would otherwise read
            // the layout only after RepositionCurves had changed it.
            NewCurveData = RetrieveModifiedCurve(layout).ToList();
            RepositionCurves(layout, NewCurveData);
        }

        /// <summary>
        /// Undoes the delete operation.
        /// </summary>
        /// <param name="layout">The layout to update.</param>
        public void Undo(Layout layout)
        {
            // logically we shouldn't really be able to get into this state but just in case we will guard
            if (containersToRemove == null || OldCurveData == null)
            {
                // With no saved state there is nothing to restore, so the layout is left
                // untouched.
                return;
            }

            // Old references are restored while the list is still short, because CurveData indices
            // were taken after removal. Inserting first would shift them by one.
            RepositionCurves(layout, OldCurveData);

            layout.Containers.Insert(ContainerIndex, containersToRemove);
            // Clearing the state makes a second Undo without a Redo return early. Redo calls Do
            // again, which captures everything afresh.
            containersToRemove = null;
            OldCurveData = NewCurveData = null;
        }

        #region CurveModifiers

        /// <summary>
        /// Repositions a set of curves
        /// </summary>
        /// <param name="layout">The layout containing curve references</param>
        /// <param name="curveData">The new type and container mapping</param>
        private void RepositionCurves(Layout layout, IEnumerable<CurveData> curveData)
        {
            foreach (var curve in curveData)
            {
                UpdateCurveReference(layout, curve);
            }
        }

        /// <summary>
        /// Updates a curve reference
        /// </summary>
        /// <param name="layout">The layout containing the curve references</param>
        /// <param name="curveData">The revised curve mapping</param>
        private void UpdateCurveReference(Layout layout, CurveData curveData)
        {
            // ZLayoutContainerIndex must be valid for the current list; out of range throws from
            // the indexer.
            layout.Containers[curveData.ZLayoutContainerIndex].UseCurveType = curveData.CurveType;
            layout.Containers[curveData.ZLayoutContainerIndex].UseCurveContainer = curveData.CurveContainer;
        }

        /// <summary>
        /// Returns the existing <see cref="CurveData"/> for every container.
        /// </summary>
        /// <param name="layout">The layout containing the fluorescence containers</param>
        /// <returns>All pre-existing curve details for every container</returns>
        private IEnumerable<CurveData> RetrieveCurve(Layout layout)
        {
            // One entry per remaining container, including those with no curve reference.
            for (int index = 0; index < layout.Containers.Count; ++index)
            {
                yield return RetrieveCurve(layout, index);
            }
        }

        /// <summary>
        /// Modifies the curve store to reflect the actual mapping during the Do.
        /// </summary>
        /// <param name="layout">The layout containing the fluorescence containers</param>
        /// <returns>The revised curve mapping after this command is applied.</returns>
        /// <remarks>This mapping may only stick for the lifetime of Undo/Redo</remarks>
        private IEnumerable<CurveData> RetrieveModifiedCurve(Layout layout)
        {
            for (int index = 0; index < layout.Containers.Count; ++index)
            {
                yield return RetrieveModifiedCurve(layout, index);
            }
        }

        /// <summary>
        /// Returns the existing <see cref="CurveData"/> for a specified container.
        /// </summary>
        /// <param name="layout">The layout containing the fluorescence containers</param>
        /// <param name="index">The container to be interrogated</param>
        /// <returns>The pre-existing curve reference for that container.</returns>
        private CurveData RetrieveCurve(Layout layout, int index)
        {
            var current = layout.Containers[index];

            return new CurveData(index, current.UseCurveType, current.UseCurveContainer);
        }

        /// <summary>
        /// Modifies the curve store to reflect the actual mapping during the Do.
        /// </summary>
        /// <param name="layout">The layout containing the fluorescence containers</param>
        /// <param name="index">The container to be interrogated</param>
        /// <returns>The revised curve mapping after this command is applied.</returns>
        private CurveData RetrieveModifiedCurve(Layout layout, int index)
        {
            var current = layout.Containers[index];

            int? type = current.UseCurveType;
            // Only the container reference can change here; the curve type is carried over
            // unchanged.
            int? container = RedirectToCollapsedContainer(layout, current);

            return new CurveData(index, type, container);
        }

        /// <summary>
        /// When an empty container is removed then we need to redirect other containers to the container
        /// that now references it because of the index shift.
        /// </summary>
        /// <param name="layout">The layout containing the fluorescence containers</param>
        /// <param name="current">The container whose reference may need to change</param>
        /// <returns>The next reference when a container collapses.</returns>
        private int? RedirectToCollapsedContainer(Layout layout, Container current)
        {
            int? container = current.UseCurveContainer;

            // The offset means that container index 'n' will effectively be the index 'n + 1'
            // so we need to consider if this container is an offset or is an instance of 'this' container
            //  - in which case we move to the collapse adjusted container. Other containers historically offped will
            //  point to correct container already
            if (container.HasValue && container.Value >= (ContainerIndex + 1))
            {
                // Example: removing index 2 from five containers shifts any reference of 3 or
                // more down by one. References of 0 to 2 are kept.
                container = System.Math.Max(1, container.Value - 1);
            }

            return container;
        }

        #endregion
    }
}
