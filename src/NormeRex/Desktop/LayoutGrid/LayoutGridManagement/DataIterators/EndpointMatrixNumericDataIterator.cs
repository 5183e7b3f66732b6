/*
 * Turns each point of a matrix position into one value cell, yielding the cells lazily in the
 * position's point order. Each cell gets a reference built from the matrix address, the z position
 * index and the point's index, and its style comes from the style provider for that reference.
 * Points with no value are marked hidden and shown as empty text. A flagged position strikes
 * through every cell it yields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using NormeRex.Data.Helpers;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.DataIterators
{
    public class EndpointMatrixNumericDataIterator : MatrixDataIteratorBase<double>
    {
        public EndpointMatrixNumericDataIterator( MatrixData<double> matrixData, GridContentSize gridContentSize, LayoutGridStyle gridStyle, IStyleProvider styleProvider )
            : base( matrixData, gridContentSize, gridStyle, styleProvider ) {
        }

        protected override CellType DataCellType => CellType.Value;

        protected override IEnumerable<CellData> EnumeratePoints( IPosition position, int zPositionIndex )
        {
            // Zero-based point index used in each reference; it is only incremented after the
            // yield, so the first point gets index 0, the second index 1, and so on.
            var index = 0;
            foreach ( var pointBase in position.AsEnumerable() )
            {
                var point = pointBase;

                var reference = DataPointReference.FromMatrix(
                    MatrixData.Address, zPositionIndex, index );

                var dataPointStyle = StyleProvider.GetStyle( reference );
                
                if ( !point.HasValue )
                {
                    dataPointStyle.Type = DataPointType.Hidden;
                }
                
                var style = CreatePointCellStyle( position, reference, dataPointStyle );

                var text = GetValueText( point, dataPointStyle );
                
                yield return new CellData( new CellValue( text, reference ), style );

                ++index;
            }
        }

        private string GetValueText( PointBase point, DataPointStyle style )
        {
            if ( style.Type == DataPointType.Hidden )
            {
                return string.Empty;
            }
            
            // Formatted with the invariant culture, so 2.5 shows as "2.5" whatever the user's
            // locale, never "2,5".
            var value = point.GetValue<double>();
            return value.ToString( CultureInfo.InvariantCulture );
        }

        private CellStyle CreatePointCellStyle( IPosition position, DataPointReference reference, DataPointStyle dataPointStyle )
        {
            var style = CreateValueCellStyle( reference, dataPointStyle );
            
            style.IsStrikethrough = position.IsFlagged;

            return style;
        }
    }
}
