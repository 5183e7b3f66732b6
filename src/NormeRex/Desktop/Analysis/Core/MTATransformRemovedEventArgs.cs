/*
 * Event data carrying the integer that identifies a removed transform, set once at construction.
 */
using System;

namespace NormeRex.Desktop.Analysis.Core
{
	public class MTATransformRemovedEventArgs : EventArgs
	{
		private readonly int transform;

		public MTATransformRemovedEventArgs(int transform)
		{
			this.transform = transform;
		}

		public int Transform => transform;
	}
}
