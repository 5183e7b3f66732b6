/*
 * Builds a fixed set of measurement type descriptions, each a display name with its raw matrix
 * definitions, and yields them lazily in the order the GUI shows them. Private builders create
 * matrices with a default id of "Raw" and three-decimal formatting, and an extension method then
 * sets the X-axis type on a created matrix.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Wizard.Steps;

namespace BuildMetadata
{
    internal static class MeasurementTypeFactory
    {
        public static IEnumerable<MeasurementsTypeDescription> GetMeasurementTypeDescriptions(bool includeDummyModel)
        {
            // The order of the following statements defines the order of appearance in the GUI!
            yield return Endpoint();
            // When includeDummyModel is true, enumeration stops after Endpoint, so only that one
            // description is produced.
            if (includeDummyModel) { yield break; }
            yield return DualEndpoint();
            yield return KineticNoTimeValues();
            yield return KineticWithTimeValues();
            yield return Spectral();
            yield return WellScanData();
        }

        private static MeasurementsTypeDescription Endpoint() { return new MeasurementsTypeDescription("Endpoint", new[] { RawMatrix(MatrixType.DoubleArrayByColumn) }); }
        /// <summary>
        /// Dual Endpoint carries two column-ordered matrices that differ only in their ids, Raw1
        /// and Raw2.
        /// </summary>
        private static MeasurementsTypeDescription DualEndpoint() { return new MeasurementsTypeDescription("Dual Endpoint", new[] { Raw1("Raw1"), Raw1("Raw2") }); }
        private static MeasurementsTypeDescription KineticNoTimeValues() { return new MeasurementsTypeDescription("Kinetic (no time values)", new[] { RawLineMatrix() }); }
        private static MeasurementsTypeDescription KineticWithTimeValues() { return new MeasurementsTypeDescription("Kinetic (with time values)", new[] { RawLineMatrixWithTimes() }); }
        private static MeasurementsTypeDescription Spectral() { return new MeasurementsTypeDescription("Spectral", new[] { RawMatrix(MatrixType.Spectral) }); }
        private static MeasurementsTypeDescription WellScanData() { return new MeasurementsTypeDescription("Well Scan Data", new[] { RawMatrix(MatrixType.WellScan) }); }

        private static Matrix Raw1(string id) { return RawMatrix(MatrixType.DoubleArrayByColumn, id); }

        /// <summary>
        /// The two kinetic builders share the row-ordered line layout and differ only in X-axis
        /// type: wells here and times below.
        /// </summary>
        private static Matrix RawLineMatrix(string id = "Raw") { return RawMatrix(MatrixType.DoubleLineArrayByRow, id).WithXAxisType(AxisType.WithWells); }
        private static Matrix RawLineMatrixWithTimes(string id = "Raw") { return RawMatrix(MatrixType.DoubleLineArrayByRow, id).WithXAxisType(AxisType.WithTimes); }
        private static Matrix RawMatrix(MatrixType rawMatrixType, string id = "Raw") { return new Matrix { Id = id, Type = rawMatrixType, NumericalFormatting = DefaultNumericalFormatting() }; }
        /// <summary>
        /// Sets the Specified flag together with the value, then mutates and returns the same
        /// matrix so that calls can chain.
        /// </summary>
        private static Matrix WithXAxisType(this Matrix matrix, AxisType axisType) { matrix.XAxisTypeSpecified = true; matrix.XAxisType = axisType; return matrix; }

        /// <summary>
        /// Each call returns a new instance, so matrices never share a formatting object.
        /// </summary>
        private static MatrixNumericalFormatting DefaultNumericalFormatting()
        {
            return new MatrixNumericalFormatting
            {
                Type = MatrixNumericalFormattingType.DecimalPlaces,
                Precision = 3
            };
        }
    }
}
