/*
 * Holds one parsed block: its label number as X and one value per well in row-major order.
 */
namespace NormeRex.ImportMethods.Custom.SELVOVAN
{
    internal class Plate
    {
        public double X { get; }

        public double?[] Values { get; }

        public Plate(double x, double?[] values)
        {
            Values = values;
            X = x;
        }
    }
}
