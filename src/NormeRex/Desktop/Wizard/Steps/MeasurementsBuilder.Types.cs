using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Wizard.Steps
{
    public static partial class MeasurementsBuilder
    {
        /// <summary>
        /// The predefined measurement types the data type step offers, Endpoint first. An import
        /// that supports Excel only offers Endpoint; the dual endpoint, kinetic and spectral types
        /// are offered for other imports.
        /// </summary>
        public static IEnumerable<MeasurementsTypeDescription> GetTypes(bool isExcelSupportedOnly)
        {
            yield return new MeasurementsTypeDescription("Endpoint", new[] { CreateMatrix("Raw", MatrixType.Endpoint) });

            if (isExcelSupportedOnly)
            {
                yield break;
            }

            yield return new MeasurementsTypeDescription("Dual Endpoint", new[] { CreateMatrix("Raw1", MatrixType.Endpoint), CreateMatrix("Raw2", MatrixType.Endpoint) });
            // Both kinetic types differ only in the X axis: cycles when the file has no time
            // values, times when it does.
            yield return new MeasurementsTypeDescription("Kinetic (no time values)", new[] { CreateMatrix("Raw", MatrixType.Kinetics, AxisType.Cycle) });
            yield return new MeasurementsTypeDescription("Kinetic (with time values)", new[] { CreateMatrix("Raw", MatrixType.Kinetics, AxisType.Time) });
            yield return new MeasurementsTypeDescription("Spectral", new[] { CreateMatrix("Raw", MatrixType.Spectral) });
        }

        private static Matrix CreateMatrix(string id, MatrixType type, AxisType? xAxisType = null)
        {
            var matrix = new Matrix
            {
                Id = id,
                Type = type,
                NumericalFormatting = new MatrixNumericalFormatting
                {
                    Type = MatrixNumericalFormattingType.DecimalPlaces,
                    Precision = 3,
                },
            };
            if (xAxisType.HasValue)
            {
                matrix.XAxisTypeSpecified = true;
                matrix.XAxisType = xAxisType.Value;
            }
            return matrix;
        }
    }
}
