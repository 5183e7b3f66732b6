/*
 * Turns every data block found on a Tecan worksheet into a numeric matrix, lazily and in sheet
 * order. The base-class scan tests each row with IsDataStartRow, using the plate width and height
 * from the supplied measurements, and hands each hit to ParseMatrix by reference. ParseMatrix
 * reads the block's label from column 0, classifies it, and picks an importer from the matrix type
 * and the file type given at construction. The importer may move the row forward, so the scan
 * resumes after the consumed block. A block with no matching importer, or whose import yields
 * null, still produces a matrix of empty endpoint positions.
 */
using System.Linq;
using Aspose.Cells;
using NormeRex.Data;
using NormeRex.Data.Pmc;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal class MatrixDataEnumerator : MatrixEnumeratorBase
    {
        public MatrixDataEnumerator(Worksheet worksheet, TecanFileType tecanFileType) : base(worksheet, tecanFileType)
        {
        }

        /// <summary>
        /// Enumeration is deferred: nothing is read until the caller iterates, and each new
        /// iteration rescans the worksheet from the top.
        /// </summary>
        public System.Collections.Generic.IEnumerable<IMatrix<double>> Enumerate(SupportedMeasurements measurements)
        {
            return FindAll(i => IsDataStartRow(i, measurements.Width, measurements.Height), (ref int i) => ParseMatrix(measurements, ref i));
        }

        private IMatrix<double> ParseMatrix(SupportedMeasurements measurements, ref int row)
        {
            string key = GetStringValue(row, 0);
            var tecanMatrixType = DetermineMatrixType(key, measurements.Width, measurements.Height);
            // A null importer short-circuits to a null matrix. Otherwise Import reads the block
            // and may advance row past it, and the caller's loop continues from there.
            IMatrix<double> matrix = BuildMatrixImporter(measurements, tecanMatrixType)?.Import(ref row);
            if (matrix == null)
            {
                // Fallback keeps one result per detected block, holding one empty endpoint for
                // each of the GetNumWells() wells.
                matrix = new Matrix1D<double>(Enumerable.Repeat(Position1D<double>.EmptyEndpoint, measurements.GetNumWells()));
            }

            return matrix;
        }

        /// <summary>
        /// The pair of matrix type and file type chooses the importer. Endpoint uses one importer
        /// for both iControl and Spark, and ScanArea is handled only for Spark. Every other pair
        /// falls to null, including the Unknown file type and the Field or ZFocusScan types.
        /// </summary>
        private MatrixImporterBase BuildMatrixImporter(SupportedMeasurements measurements, TecanMatrixType matrixType)
        {
            switch (matrixType)
            {
                case TecanMatrixType.Kinetics when TecanFileType == TecanFileType.IControl:
                    return new KineticsMatrixImporter(Worksheet, measurements);

                case TecanMatrixType.Endpoint when TecanFileType == TecanFileType.IControl || TecanFileType == TecanFileType.Spark:
                    return new EndpointMatrixImporter(Worksheet, measurements);

                case TecanMatrixType.Spectral when TecanFileType == TecanFileType.IControl:
                    return new SpectralMatrixImporter(Worksheet, measurements);

                case TecanMatrixType.Scan when TecanFileType == TecanFileType.IControl:
                    return new ScanMatrixImporter(Worksheet, measurements);

                case TecanMatrixType.Kinetics when TecanFileType == TecanFileType.Spark:
                    return new SparkKineticsMatrixImporter(Worksheet, measurements);

                case TecanMatrixType.Spectral when TecanFileType == TecanFileType.Spark:
                    return new SparkSpectralMatrixImporter(Worksheet, measurements);

                case TecanMatrixType.Scan when TecanFileType == TecanFileType.Spark:
                    return new SparkScanMatrixImporter(Worksheet, measurements);

                case TecanMatrixType.ScanArea when TecanFileType == TecanFileType.Spark:
                    return new SparkScanAreaMatrixImporter(Worksheet, measurements);

                default:
                    return null;
            }
        }
    }
}
