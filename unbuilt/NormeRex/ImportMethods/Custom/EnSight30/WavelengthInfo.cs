/*
 * Describes a wavelength range by its start, end and step, with a derived count of steps.
 */
using System;

namespace NormeRex.ImportMethods.Custom.EnSight30 {
    /// <summary>
    /// Represents wavelength information.
    /// </summary>
    internal class WavelengthInfo {
        public WavelengthInfo(Int32 start, Int32 end, Int32 step) {
            this.Start = start;
            this.End = end;
            this.Step = step;
            // Counts the intervals between the ends regardless of direction. For example, 400 to
            // 700 with step 10 gives 30, as does 700 to 400. Integer division truncates, and a
            // step of zero throws DivideByZeroException.
            this.Num = Math.Abs(end - start) / step;
        }

        public Int32 Start { get; }
        public Int32 End { get; }
        public Int32 Step { get; }
        public Int32 Num { get; }
    }

}
