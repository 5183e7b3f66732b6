/*
 * Static aggregate functions over a double array, serving as targets for the variadic entries of
 * the function table, which FunctionSignature looks up as one-parameter methods. On an empty
 * array, Sum gives 0 and Product gives 1, while Avg, Average, Min and Max throw
 * InvalidOperationException.
 */
using System.Linq;

namespace NormeRex.ExpressionCompiler
{
    public class ListMath
    {
        public ListMath()
        {
            
        }

        public static double Avg(double[] values)
        {
            return values.Average();
        }

        public static double Average(double[] values)
        {
            return values.Average();
        }

        public static double Sum(double[] values)
        {
            return values.Sum();
        }

        public static double Min(double[] values)
        {
            return values.Min();
        }

        public static double Max(double[] values)
        {
            return values.Max();
        }

        public static double Product(double[] values)
        {
            return values.Aggregate(1.0, (current1, current2) => current1*current2);
        }
    }
}
