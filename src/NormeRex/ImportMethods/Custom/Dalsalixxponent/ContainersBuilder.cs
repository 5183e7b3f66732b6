/*
 * Turns the parsed median matrix into one container per analyte, each holding a flat list of plate
 * positions in row-major order. Build walks every well of the plate once for each analyte, so the
 * result has AnalyteNames.Length containers of Width × Height positions each. Wells absent from
 * the file, or whose values could not be parsed, become empty positions.
 */
using NormeRex.Data.Pmc;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.ImportMethods.Custom.Dalsalixxponent
{
    internal class ContainersBuilder
    {
        private PlateDimensions PlateSize { get; }
        private string[] AnalyteNames { get; }
        public ContainersBuilder(PlateDimensions plateSize, string[] analyteNames)
        {
            PlateSize = plateSize ?? throw new System.ArgumentNullException(nameof(plateSize));
            AnalyteNames = analyteNames ?? throw new System.ArgumentNullException(nameof(analyteNames));
        }
        public Containers<double> Build(RawMatrix rawMatrix)
        {
            List<Container<double>> containers = new List<Container<double>>();
            for (int analyteNameIndex = 0; analyteNameIndex < AnalyteNames.Length; analyteNameIndex++)
            {
                List<double> values = new List<double>();
                for (int row = 0; row < PlateSize.Height; row++)
                {
                    for (int column = 0; column < PlateSize.Width; column++)
                    {
                        // Row-major index: on a 96-well plate (width 12), row 1, column 2 gives 2
                        // + 12 × 1 = 14; RawMatrix keys must use this same zero-based numbering.
                        int position = column + (PlateSize.Width * row);
                        // Each stored list holds one value per analyte in header order, so
                        // analyteNameIndex selects this analyte's value.
                        double value = rawMatrix.Positions.ContainsKey(position) ? rawMatrix.Positions[position][analyteNameIndex] : double.NaN;
                        values.Add(value);
                    }
                }
                containers.Add(CreateContainer(values));
            }
            return new Containers<double>(containers, new[] { rawMatrix.Name }.ToList());
        }
        private Container<double> CreateContainer(IEnumerable<double> values)
        {
            return new Container<double>(CreateMatrix(values));
        }
        private Matrix1D<double> CreateMatrix(IEnumerable<double> values)
        {
            return new Matrix1D<double>(values.Select(CreatePosition));
        }
        private Position1D<double> CreatePosition(double value)
        {
            return double.IsNaN(value) ? Position1D<double>.Empty : new Position1D<double>(value);
        }
    }
}
