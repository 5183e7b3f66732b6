/*
 * Pairs a value with four integer indices locating it by container, matrix, position and point.
 * All of these are set once in the constructor and are read-only afterwards.
 */
namespace NormeRex.ImportMethods.Custom.EnSight30 {
    /// <summary>
    /// Wraps a value together with its container, matrix, position and point indices.
    /// </summary>
    class ValueWithAddress<T> {
        public int zContainerIndex { get; }
        public int zMatrixIndex { get; }
        public int zPositionIndex { get; }
        public T Point { get; }
        public int zPointIndex { get; }

        /// <summary>
        /// The parameters take the point index before the value, which is a different order from
        /// the property declarations.
        /// </summary>
        public ValueWithAddress(
            int zContainerIndex,
            int zMatrixIndex,
            int zPositionIndex,
            int zPointIndex,
            T point
            ) {
            this.zContainerIndex = zContainerIndex;
            this.zMatrixIndex = zMatrixIndex;
            this.zPositionIndex = zPositionIndex;
            this.zPointIndex = zPointIndex;
            this.Point = point;
        }
    }
}
