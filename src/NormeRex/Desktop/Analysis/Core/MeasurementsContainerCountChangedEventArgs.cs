/*
 * Event data carrying a measurements container count, stored once at construction and read through
 * ContainerCount.
 */
using System;

namespace NormeRex.Desktop.Analysis.Core
{
	public class MeasurementsContainerCountChangedEventArgs : EventArgs
	{
		private readonly int containerCount;

		public MeasurementsContainerCountChangedEventArgs(int containerCount)
		{
			this.containerCount = containerCount;	
		}

		public int ContainerCount => containerCount;
	}
}
