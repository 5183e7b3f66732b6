namespace NormeRex.Desktop.Controls.LayoutEditor.UndoRedo
{
    /// <summary>
    /// Provide details of the relationship between a fluorescence container and its curves.
    /// </summary>
    public struct CurveData
    {
        /// <summary>
        /// The container index
        /// </summary>
        private readonly int zLayoutContainerIndex;

        /// <summary>
        /// Defines whether as yet unmapped with default meaning the global curves / levels
        /// </summary>
        private readonly int? curveType;

        /// <summary>
        /// If not null, identifies the replacement container to host the curve
        /// </summary>
        private readonly int? curveContainer;

        /// <summary>
        /// A plain value snapshot; Undo replays CurveType and CurveContainer onto the container at
        /// ZLayoutContainerIndex.
        /// </summary>
        public CurveData(int zLayoutContainerIndex, int? curveType, int? curveContainer)
        {
            // Null values are stored as given. UpdateCurveReference writes them back unchanged, so
            // null clears a reference on replay.
            this.curveType = curveType;
            this.curveContainer = curveContainer;
            this.zLayoutContainerIndex = zLayoutContainerIndex;
        }

        /// <summary>
        /// The container index
        /// </summary>
        public readonly int ZLayoutContainerIndex => zLayoutContainerIndex;

        /// <summary>
        /// Defines the meaning of the curve type
        /// </summary>
        public readonly int? CurveType => curveType;

        /// <summary>
        /// If not null, identifies the replacement container to host the curve
        /// </summary>
        public readonly int? CurveContainer => curveContainer;
    }
}
