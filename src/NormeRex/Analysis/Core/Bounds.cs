/*
 * Holds an optional numeric range: the parameterless constructor leaves it unspecified at zero,
 * the two-argument one marks it specified, and GetDistance rejects unspecified ranges.
 */
using System;

namespace NormeRex.Analysis.Core {
    internal readonly struct Bounds {
        public bool IsSpecified { get; }
        public double Min { get; }
        public double Max { get; }

        public Bounds() {
            IsSpecified = false;
            Min = Max = 0d;
        }

        public Bounds(double min, double max) {
            Min = min;
            Max = max;
            IsSpecified = true;
        }

        public double GetDistance() {
            if (!IsSpecified) {
                throw new InvalidOperationException("The segment range is not specified.");
            }

            // Abs makes argument order irrelevant: Min 5 and Max 2 give 3.
            return Math.Abs(Max - Min);
        }
    }
}
