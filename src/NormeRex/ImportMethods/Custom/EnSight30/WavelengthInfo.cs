/*
 * Stores a wavelength range, where Num is the span divided by step with truncation, so 400 to 700
 * by 10 gives 30.
 */
using System;

namespace NormeRex.ImportMethods.Custom.EnSight30
{
	internal class WavelengthInfo
	{
		public WavelengthInfo(int start, int end, int step)
		{
			Start = start;
			End = end;
			Step = step;
			Num = (Math.Abs(end - start)) / step;
		}

		public int Start { get; }
		public int End { get; }
		public int Step { get; }
		public int Num { get; }
	}
}
