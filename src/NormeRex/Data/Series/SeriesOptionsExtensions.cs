/*
 * Turns a SeriesOptions choice into the ordered list of operations that TryResolveNumericSequence
 * tries. The order matters because the first operation that fits wins: addition comes before
 * subtraction, and in the combined option both come before multiplication and division.
 */
using System.Collections.Generic;

namespace NormeRex.Data.Series
{
    public static class SeriesOptionsExtensions
    {
        public static ICollection<SeriesOperationType> GetAvailableOperations(this SeriesOptions options)
        {
            switch (options)
            {
                case SeriesOptions.Plus:
                    return new[] { SeriesOperationType.Plus };

                case SeriesOptions.PlusMinus:
                    return new[]
                    {
                            SeriesOperationType.Plus,
                            SeriesOperationType.Minus
                    };

                case SeriesOptions.MulDiv:
                    return new[]
                    {
                            SeriesOperationType.Mul,
                            SeriesOperationType.Div
                    };

                case SeriesOptions.PlusMinusMulDiv:
                    return new[]
                    {
                            SeriesOperationType.Plus,
                            SeriesOperationType.Minus,
                            SeriesOperationType.Mul,
                            SeriesOperationType.Div
                    };

                default:
                    // An unrecognized option gives an empty list, so no series can be resolved for
                    // it.
                    return new SeriesOperationType[0];
            }
        }
    }
}
