/*
 * Event data holding a transform number and a matrix index, both fixed at construction; the index
 * is read back as NewMatrixIndex.
 */
using System;

namespace NormeRex.Desktop.Analysis.Core
{
	public class MTATransformInputChangedEventArgs : EventArgs
	{
		private readonly int transform;
		private readonly int matrixIndex;

		public MTATransformInputChangedEventArgs(int transform, int matrixIndex)
		{
			this.transform = transform;
			this.matrixIndex = matrixIndex;
		}

		public int Transform => transform;

		public int NewMatrixIndex => matrixIndex;
	}
}
