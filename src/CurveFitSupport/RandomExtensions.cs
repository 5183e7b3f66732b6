/*
 * Maps Random.NextDouble, which lies in [0, 1), onto a chosen interval or onto the whole finite
 * double range.
 */
using System;

namespace CurveFitSupport {
    internal static class RandomExtensions {
        internal static double NextDoubleInRange(this Random random, double min, double max) {
            return random.NextDouble() * (max - min) + min;
        }

        internal static double NextFullRangeDouble(this Random random) {
            var fraction = random.NextDouble();
            // Blending the two ends avoids computing MaxValue - MinValue, which overflows to
            // infinity.
            return fraction * Double.MaxValue + (1 - fraction) * Double.MinValue;
        }
    }
}
