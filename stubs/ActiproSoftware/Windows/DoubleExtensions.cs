// Stand-in for Actipro's shared WPF extension methods (not served): the one our PlateCanvas calls.
using System;

namespace ActiproSoftware.Windows.Extensions
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// Whether the value is zero but for floating point noise (within ten machine epsilons, as WPF's layout compares sizes).
        /// </summary>
        public static bool IsEffectivelyZero(this double value)
        {
            return Math.Abs(value) < 10.0 * 2.2204460492503131e-016;
        }
    }
}
