/*
 * Turns each position of a double-valued matrix into grid cells, one per point, for the shared
 * matrix iterator base. For each point, EnumeratePoints builds a reference from the matrix
 * address, the z index and the point's ordinal, and gets that point's style from the provider. It
 * then derives both the cell style and the text from that style, so a Hidden marking set in the
 * loop affects both.
 */
using System.Collections.Generic;
using NormeRex.Data.Helpers;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.LayoutGrid;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.DataIterators;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace CastHelpers
{
    class DoubleMatrixDataIterator : MatrixDataIteratorBase<double>
    {
        readonly Matrix3D<double> matrix;

        public DoubleMatrixDataIterator(MatrixData<double> matrixData,
                                        GridContentSize gridContentSize,
                                        LayoutGridStyle gridStyle,
                                        IStyleProvider styleProvider) :
            base(matrixData, gridContentSize, gridStyle,
                 styleProvider) {
            matrix = AsMatrix3DDouble.TryCast(MatrixData.Matrix);
        }

        Matrix3D<double> Matrix {
            get { return matrix; }
        }

        protected override CellType DataCellType {
            get { return CellType.Value; }
        }

        protected override IEnumerable<CellData> EnumeratePoints(IPosition position, int zPositionIndex) {
            var index = 0;
            foreach (var point in position.AsEnumerable())
            {
                // The index counts points in enumeration order, so each reference names a point by
                // its ordinal within this position and z slice.
                var reference =
                    DataPointReference.FromMatrix(MatrixData.Address, zPositionIndex, index);

                var style = StyleProvider.GetStyle(reference);

                // A point with no value is marked Hidden before the cell style and text are built,
                // so FormatValue returns an empty string for it.
                if (!point.HasValue) {
                    style.Type = DataPointType.Hidden;
                }

                var cellStyle = CreateCellStyle(position, reference, style);

                var text = FormatValue(point, style);

                yield return new CellData(new CellValue(text,
                                                        reference),
                                          cellStyle);
                index++;
            }
        }

        string FormatValue(PointBase point,
                           DataPointStyle style) {
            if (style.Type == DataPointType.Hidden)
            {
                return string.Empty;
            }

            var value = point.GetValue<double>();

            // Invariant culture keeps the text the same under any user locale: 1234.5 becomes
            // "1234.5", not "1234,5".
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        CellStyle CreateCellStyle(IPosition position,
                                  DataPointReference reference,
                                  DataPointStyle style) {
            var upfront = CreateValueCellStyle(reference, style);

            // Strikethrough follows the position's flag, so it marks every cell of a flagged
            // position.
            upfront.IsStrikethrough = position.IsFlagged;

            return upfront;
        }
    }
}
