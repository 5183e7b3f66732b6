/*
 * Immutable result of parsing a scan matrix header, holding the X and Y index values and the units
 * text. The arrays are stored and returned as the same references, so a caller that changes them
 * changes what the header exposes.
 */
namespace NormeRex.Data.Persistence
{
    public class ScanMatrixHeader
    {
        private readonly double[] xIndices;
        private readonly double[] yIndices;
        private readonly string units;

        public ScanMatrixHeader(double[] xIndices, double[] yIndices, string units)
        {
            this.xIndices = xIndices;
            this.yIndices = yIndices;
            this.units = units;
        }

        public double[] XIndices
        {
            get { return xIndices; }
        }

        public double[] YIndices
        {
            get { return yIndices; }
        }

        public string Units
        {
            get { return units; }
        }
    }
}
