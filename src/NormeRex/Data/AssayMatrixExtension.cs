/*
 * Classifies assay matrices by their Type and converts one-dimensional string matrices into double
 * matrices. Field versus numeric filtering rests on a single test, IsField, and IsNumeric is its
 * exact negation, so every matrix falls into exactly one of the two groups. The conversion runs
 * from matrix to position to point, with each level calling the next through Select.
 */
namespace NormeRex.Data
{
    using System.Globalization;
    using System.Linq;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;

    public static class AssayMatrixExtension
    {
        public static Matrix[] GetNumericMatrices(this Matrix[] matrices)
        {
            // A null array returns null rather than an empty array, and GetFieldMatrices behaves
            // the same way.
            return matrices?.Where(IsNumeric).ToArray();
        }

        public static Matrix[] GetFieldMatrices(this Matrix[] matrices)
        {
            return matrices?.Where(IsField).ToArray();
        }

        public static string GetAssayMatrixTypeName(this Matrix matrix)
        {
            // Every type other than Field is named "Raw", including the kinetic types.
            return IsField(matrix)
                ? "Field"
                : "Raw";
        }

        public static bool IsNumeric(this Matrix matrix)
        {
            return !(matrix.Type == MatrixType.Field);
        }

        public static bool IsField(this Matrix matrix)
        {
            return matrix.Type == MatrixType.Field;
        }

        public static bool IsKinetic(this Matrix matrix)
        {
            return matrix.Type == MatrixType.Kinetics ||
                   matrix.Type == MatrixType.Spectral ||
                   matrix.Type == MatrixType.ZFocusScan;
        }

        public static Matrix1D<double> ConvertNumericFieldToEndpoint(this IMatrix<string> matrix)
        {
            // Only a Matrix1D<string> is converted. Any other IMatrix<string> implementation, and
            // null, yields the default value.
            var stringMatrix = matrix as Matrix1D<string>;
            return stringMatrix != null
                ? new Matrix1D<double>(stringMatrix.Select(ConvertString1DPositionToDouble))
                : default;
        }

        public static Position1D<double> ConvertString1DPositionToDouble(this Position1D<string> position)
        {
            // A position without points becomes Empty, so its IsFlagged value is dropped.
            return !position.HasPoints
                ? Position1D<double>.Empty
                : new Position1D<double>(position.Select(ConvertPoint1D))
                {
                    IsFlagged = position.IsFlagged
                };
        }

        public static Point1D<double> ConvertPoint1D(Point1D<string> sPoint)
        {
            // Missing or unparseable text becomes 0 while the point's flag is kept.
            // NumberStyles.Number with the invariant culture reads "1,234.5" as 1234.5 but rejects
            // "1e3", so that text also becomes 0.
            var pointValue = sPoint.HasValue &&
                             double.TryParse(
                                 sPoint.Value,
                                 NumberStyles.Number,
                                 CultureInfo.InvariantCulture,
                                 out var value)
                ? value
                : default;
            return new Point1D<double>(pointValue, sPoint.IsFlagged);
        }
    }
}
