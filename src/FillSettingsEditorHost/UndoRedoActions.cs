/*
 * Reversible edits to a layout's container list, each addressed by position rather than by holding
 * the container. Both classes route Do and Undo through one DoOrUndo with a flag, so the forward
 * and backward paths share code. Because only indices and integers are stored, an Undo must run
 * against the list as the matching Do left it.
 */
using NormeRex.Desktop.Controls.LayoutEditor.UndoRedo;
using static NormeRex.Data.Layout.LayoutDetails;

namespace FillSettingsEditorHost
{
    internal class CurveTypeChangeCommand : IContainerCommand<NormeRex.Data.Layout.LayoutDetails.Layout>, ICommand<NormeRex.Data.Layout.LayoutDetails.Layout>
    {
        private readonly int mContainerIndex;

        private readonly int mOldCurveType;
        private readonly int mNewCurveType;

        private readonly int mOldCurveContainer;
        private readonly int mNewCurveContainer;

        /// <summary>
        /// Arguments are old type, old container, new type, new container, while the fields pair
        /// them differently. Swapping a pair makes Do restore the old state instead of applying the
        /// new one.
        /// </summary>
        public CurveTypeChangeCommand(int containerIndex, int oldCurveType, int oldCurveContainer, int newCurveType, int newCurveContainer)
        {
            mContainerIndex = containerIndex;
            mOldCurveType = oldCurveType;
            mNewCurveType = newCurveType;
            mOldCurveContainer = oldCurveContainer;
            mNewCurveContainer = newCurveContainer;
        }

        private int OldCurveType => mOldCurveType;
        private int NewCurveType => mNewCurveType;

        private int OldCurveContainer => mOldCurveContainer;
        private int NewCurveContainer => mNewCurveContainer;

        public int ContainerIndex => mContainerIndex;

        public void Do(NormeRex.Data.Layout.LayoutDetails.Layout layout) => DoOrUndo(layout, doCommand: true);
        public void Undo(NormeRex.Data.Layout.LayoutDetails.Layout layout) => DoOrUndo(layout, doCommand: false);

        private void DoOrUndo(NormeRex.Data.Layout.LayoutDetails.Layout layout, bool doCommand)
        {
            // let's separate the bracketry of getting ready, from the main statement
            Container selectedContainer = layout.Containers[ContainerIndex];

            selectedContainer.UseCurveType = doCommand ? NewCurveType : OldCurveType;
            // The curve container is switched with the same flag as the curve type, so both values
            // always move together.
            layout.Containers[ContainerIndex].UseCurveContainer = doCommand ? NewCurveContainer : OldCurveContainer;
        }
    }

    internal class ContainerMoveCommand : IContainerCommand<NormeRex.Data.Layout.LayoutDetails.Layout>, ICommand<NormeRex.Data.Layout.LayoutDetails.Layout>
    {
        private readonly int mContainerIndex;
        private readonly int mNewContainerIndex;

        public ContainerMoveCommand(int containerIndex, int toNewContainerIndex)
        {
            mContainerIndex = containerIndex;
            mNewContainerIndex = toNewContainerIndex;
        }

        public int ContainerIndex => mContainerIndex;

        private int NewContainerIndex => mNewContainerIndex;

        public void Do(NormeRex.Data.Layout.LayoutDetails.Layout layout) => DoOrUndo(layout, doCommand: true);
        public void Undo(NormeRex.Data.Layout.LayoutDetails.Layout layout) => DoOrUndo(layout, doCommand: false);

        private void DoOrUndo(NormeRex.Data.Layout.LayoutDetails.Layout layout, bool doCommand)
        {
            // let's separate the bracketry of getting ready, from the main statement

            Container selectedContainer = doCommand ? layout.Containers[ContainerIndex] : layout.Containers[NewContainerIndex];

            // The container is read before RemoveAt, because afterwards the index would point at a
            // neighbour. NewContainerIndex is counted in the list after the removal. Example with
            // A,B,C,D, index 0 and new index 2: Do gives B,C,A,D. Undo takes A from 2, giving
            // B,C,D, and puts it back at 0 for A,B,C,D.
            layout.Containers.RemoveAt(doCommand ? ContainerIndex : NewContainerIndex);
            layout.Containers.Insert(doCommand ? NewContainerIndex : ContainerIndex, selectedContainer);
        }
    }
}
