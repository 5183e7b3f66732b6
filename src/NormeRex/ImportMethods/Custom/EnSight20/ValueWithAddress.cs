/*
 * Pairs a value of any type with four indices that locate it: container, matrix, position and
 * point. The constructor only stores them, and none can be reassigned afterwards.
 */
namespace NormeRex.ImportMethods.Custom.EnSight20
{
    internal class ValueWithAddress<T>
    {
        public int zContainerIndex { get; }
        public int zMatrixIndex { get; }
        public int zPositionIndex { get; }
        public T Point { get; }
        public int zPointIndex { get; }

        public ValueWithAddress(int zContainerIndex, int zMatrixIndex, int zPositionIndex, int zPointIndex, T point)
        {
            this.zContainerIndex = zContainerIndex;
            this.zMatrixIndex = zMatrixIndex;
            this.zPositionIndex = zPositionIndex;
            this.zPointIndex = zPointIndex;
            Point = point;
        }
    }
}
