/*
 * Carries one value of type T with its container, matrix, position and point indices, all set once
 * in the constructor and read-only afterwards.
 */
namespace NormeRex.ImportMethods.Custom.EnSight30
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
