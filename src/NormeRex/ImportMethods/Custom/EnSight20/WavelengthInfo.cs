/*
 * Holds one wavelength scan range and its step count.
 */
using System;

namespace NormeRex.ImportMethods.Custom.EnSight20
{
    internal class WavelengthInfo
    {
        public WavelengthInfo(int start, int end, int step)
        {
            Start = start;
            End = end;
            Step = step;
            // Integer step count: 400 to 700 by 10 gives 30, and a zero step throws.
            Num = Math.Abs(end - start)/step;
        }

        public int Start { get; }
        public int End { get; }
        public int Step { get; }
        public int Num { get; }
    }
}
