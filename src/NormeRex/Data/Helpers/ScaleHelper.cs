/*
 * Supplies the factor that converts a time in seconds into the chosen display unit.
 */
using System;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Helpers
{
    public class ScaleHelper
    {
        /// <summary>
        /// Multiply seconds by the result: 90 seconds times 1/60 gives 1.5 minutes, and 2 seconds
        /// times 1000 gives 2000 milliseconds. An unlisted value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static double GetScaleCoefficient(MatrixXAxisTimeViewType type)
        {
            switch (type)
            {
                case MatrixXAxisTimeViewType.Milliseconds: 
                    return 1000;
                case MatrixXAxisTimeViewType.Seconds:
                    return 1;
                case MatrixXAxisTimeViewType.Minutes:
                    return 1/60d;
                case MatrixXAxisTimeViewType.Hours:
                    return 1/3600d;
                case MatrixXAxisTimeViewType.Days:
                    return 1/86400d;
                default:
                    throw new ArgumentOutOfRangeException("type", type, "Unknown MatrixXAxisTimeViewType");
            }
        }
    }
}
