/*
 * Turns each position of a string-valued matrix into grid cells, one per point, for the shared
 * matrix iterator base. Each point gets a reference from the matrix address, the z index and its
 * ordinal, then a style from the style provider, and its text is the point's value unchanged.
 */
using System.Collections.Generic;
using NormeRex.Data.Helpers;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.DataIterators
{
    public class StringMatrixDataIterator : MatrixDataIteratorBase<string>
    {
        public StringMatrixDataIterator(MatrixData<string> matrixData, GridContentSize gridContentSize,
            LayoutGridStyle gridStyle, IStyleProvider styleProvider) :
            base(matrixData, gridContentSize, gridStyle, styleProvider) { }

        protected override CellType DataCellType {
            get { return CellType.Value; }
        }

        protected override IEnumerable<CellData> EnumeratePoints(IPosition position, int zPositionIndex) {
            var index = 0;
            foreach (var point in position.AsEnumerable())
            {
                var reference =
                    DataPointReference.FromMatrix(MatrixData.Address, zPositionIndex,
                        index);

                var style = StyleProvider.GetStyle(reference);

                // Unlike the double iterator, a point without a value is not marked Hidden here,
                // and no strikethrough is applied, so the provider's style is used as given.
                var cellStyle = CreateValueCellStyle(reference,
                    style);

                var text = FormatValue(point,
                    style);

                yield return new CellData(new CellValue(text, reference),
                    cellStyle);
                index++;
            }
        }

        string FormatValue(PointBase point,
            DataPointStyle style) {
            // Only a style that the provider already set to Hidden blanks the text; otherwise the
            // raw string is shown without formatting.
            if (style.Type == DataPointType.Hidden)
            {
                return string.Empty;
            }

            var value = point.GetValue<string>();

            return value;
        }
    }
}
