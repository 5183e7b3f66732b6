using System.Collections.Generic;
using System.Windows;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.Analysis.Core;

namespace NormeRex.Desktop.Analysis.ViewModels
{
    using Layout = NormeRex.Data.Layout.LayoutDetails.Layout;
    /// <summary>
    /// Drives the plate preview; flashing and flagging depend on the position indexes of the
    /// current layout being known.
    /// </summary>
    public interface IPreviewer
    {
        /// <summary>
        /// Indicates that the large PlateControl is initialized. It is initially false because the large PlateControl is lazily created.
        /// </summary>
        bool IsPlateRendered { get; set; }

        /// <summary>
        /// Indicates that position indexes in the current layout are known, which means some (green) positions may be flashed.
        /// </summary>
        bool CanFlash { get; set; }

        /// <summary>
        /// Indicates that position indexes in the current layout are known, which means some (red) positions may be flagged.
        /// Positions cannot be flagged without the correct layout.
        /// </summary>
        bool CanFlag { get; set; }

        /// <summary>
        /// Contains the highly editable preview of the plate.
        /// </summary>
        FrameworkElement PlateControl { get; }

        /// <summary>
        /// Currently selected container index, which can be used to highlight the corresponding tab on the plate.
        /// </summary>
        int SelectedContainerIndex { get; }

        /// <summary>
        /// Flashes every position of the given type and group; the group meaning says how layout
        /// rows are read, and the replicate count is used with it.
        /// </summary>
        void FlashPositionsOfType(int typeId, int groupId, LayoutRowCountMeaning groupMeaning, int numberOfReplicates);
        void FlashPositions(List<uint> positionIndexes);
        void FlashPosition(int containerIndex, int matrixIndex, int positionIndex);
        void ClearFlashedPositions();
        void InitializePlateControl(LayoutManager layoutManager);

        /// <summary>
        /// skipSameContainer lets the call skip containers that are already applied, and
        /// executeFromBackground marks a call made from a background thread.
        /// </summary>
        void ApplyContainer(Containers<double> containers,
            bool multipleContainerMode,
            bool skipSameContainer = false,
            bool executeFromBackground = false);

        /// <summary>
        /// ignoreVisibility applies the layout even when the plate is not visible; skipSameLayouts
        /// skips a layout equal to the current one.
        /// </summary>
        void ApplyUserLayout(NormeRex.Data.Layout.LayoutDetails.Layout userLayout, bool ignoreVisibility = false, bool skipSameLayouts = false,
            bool useAnimation = false);
        void UpdatePlateControlViewMode(bool enable3DView, int rackMaximumSize);
        void ReInitialize(LayoutManager layoutManager);
    }
}
