namespace NormeRex.Data
{
    using NormeRex.Data.Pmc;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Static extension class for kinetic position objects.
    /// </summary>
    public static class KineticViewExtensions
    {
        /// <summary>
        /// Return a <code>string</code> containing the path data for 
        /// the <code>Position2D</code> samples relative to the <code>plateMin</code> 
        /// and <code>plateMax</code> <code>double</code> values.
        /// </summary>
        /// <param name="xyPosition">The real-time kinetic read.</param>
        /// <param name="plateMin">The min value for the plate.</param>
        /// <param name="plateMax">The max value for the plate.</param>
        /// <param name="scalingType">The type of scaling to use.</param>
        /// <param name="addCross">Whether to add a cross if flagged.</param>
        /// <returns>A <code>string</code> with the path data points data.</returns>
        public static string GetPathData(this Position2D<double> xyPosition, double plateMin, double plateMax, KineticScalingType scalingType, bool addCross = false)
        {
            StringBuilder pBuilder = new StringBuilder();

            bool first = false;

            foreach (var point in xyPosition.Where(p => p.HasValue).Where(p => !p.IsFlagged).Where(p => 
            IsValidPoint(p))
                )
            {
                // The bound markers go in before the first kept point's own "M", so that move
                // starts a fresh subpath and the markers draw nothing visible.
                if (!first)
                {
                    pBuilder.Append(ToDouble(point.X, plateMin, plateMax, scalingType));
                }

                // The first kept point opens the path with a move; every later one draws a line to
                // it.
                var lineType = first ? " L" : "M";

                // Y is negated because screen Y grows downward, so larger readings plot higher.
                pBuilder.Append($"{lineType}{ToDouble(point.X)},{ToDouble(point.Y, true)}");
                first = true;
            }

            // HasPoints guards First() and Last(), which would throw on an empty read.
            if (addCross && xyPosition.IsFlagged && xyPosition.HasPoints)
            {
                // The cross takes X from the first and last points of the read, whatever was
                // skipped. It runs diagonally between the corners of the plateMin to plateMax box.
                pBuilder.Append(GetCrossPathData(plateMin, plateMax, xyPosition.Last().X, xyPosition.First().X));
            }

            return pBuilder.ToString();
        }

        private static bool IsValidPoint(Point2D<double> point)
        {
            return !double.IsNaN(point.X) && 
                   !double.IsNaN(point.Y);
        }

        /// <summary>
        /// Return a <code>string</code> containing the path data for 
        /// a cross spanning the <code>xMinValue</code> to <code>xMaxValue</code> range
        /// and the <code>plateMin</code> to <code>plateMax</code> <code>double</code> values.
        /// </summary>
        /// <param name="plateMin">The min value for the plate.</param>
        /// <param name="plateMax">The max value for the plate.</param>
        /// <param name="xMaxValue">the max x value.</param>
        /// <param name="xMinValue">the min x value</param>
        /// <returns>A <code>string</code> with the path data points data.</returns>
        public static string GetCrossPathData(double plateMin, double plateMax, double xMaxValue, double xMinValue)
        {
            return string.Concat(new[]
            {
                " M", ToDouble(xMinValue), ",", ToDouble(plateMin, true), " L", ToDouble(xMaxValue), ",", ToDouble(plateMax, true),
                " M", ToDouble(xMaxValue), ",", ToDouble(plateMin, true), " L", ToDouble(xMinValue), ",", ToDouble(plateMax, true)
            });
        }

        /// <summary>
        /// Return a <code>string</code> containing the path data for 
        /// the <code>Position1D</code> samples relative to the <code>plateMin</code> 
        /// and <code>plateMax</code> <code>double</code> values.
        /// </summary>
        /// <param name="indexedPosition">The real-time kinetic read in one dimension</param>
        /// <param name="plateMin">The min value for the plate.</param>
        /// <param name="plateMax">The max value for the plate.</param>
        /// <param name="scalingType">The type of scaling to use.</param>
        /// <param name="addCross">Whether to add a cross if flagged.</param>
        /// <returns>A <code>string</code> with the path data points data.</returns>
        public static string GetPathData(this Position1D<double> indexedPosition, double plateMin, double plateMax, KineticScalingType scalingType, bool addCross = false)
        {
            StringBuilder pBuilder = new StringBuilder();

            int sample = 0;

            bool first = false;

            // Unlike the 2D overload, values are not checked for NaN here, so a NaN reading is
            // written into the path as is.
            foreach (var point in indexedPosition.Where(p => p.HasValue)
                    .Where(p => !p.IsFlagged))
            {
                if (!first)
                {
                    pBuilder.Append(ToDouble(sample, plateMin, plateMax, scalingType));
                }

                var lineTo = first ? " L" : "M";

                // X is the count of kept samples, not the index in the read, so skipped samples
                // pull later points left. With samples 0 and 2 kept and 1 skipped, they plot at X
                // 0 and 1.
                pBuilder.Append($"{lineTo}{sample},{ToDouble(point.Value, true)}");
                first = true;
                sample++;
            }

            if (addCross && indexedPosition.IsFlagged)
            {
                // The cross spans X from 0 to Count - 1 of the whole read, skipped samples
                // included.
                pBuilder.Append(GetCrossPathData(plateMin, plateMax, indexedPosition.Count - 1, 0));
            }

            return pBuilder.ToString();
        }

        /// <summary>
        /// Emits two zero-length moves at the first point's X, one at plateMin and one at plateMax,
        /// so the path's bounds always reach the plate range and every well charts on the same Y
        /// scale. Only Plate scaling does this, and only when both limits are finite; otherwise
        /// nothing is added.
        /// </summary>
        private static string ToDouble(double x, double plateMin, double plateMax, KineticScalingType scalingType)
        {
            if (scalingType == KineticScalingType.Plate)
            {                
                if (!double.IsInfinity(plateMin) && !double.IsInfinity(plateMax))
                {
                    return string.Concat(new[]
                    {
                        " M", ToDouble(x), ",", ToDouble(plateMin, true), " M", 
                        ToDouble(x), ",", ToDouble(plateMax, true)
                    });
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Invariant culture keeps the decimal separator a dot whatever the thread culture; a comma
        /// would clash with the coordinate separator.
        /// </summary>
        private static string ToDouble(double number, bool negate = false)
        {
            double value = negate ? -number : number;
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
