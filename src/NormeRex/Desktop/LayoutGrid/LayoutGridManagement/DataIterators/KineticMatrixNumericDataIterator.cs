/*
 * Renders each matrix position as a single read-only kinetic cell that holds path data text,
 * instead of one cell per point. The constructor finds the lower and upper extremes of the whole
 * matrix once, and every path is scaled against those same bounds with plate scaling, so curves in
 * different cells share one scale. Each cell's style comes from the reference of point index 0 at
 * that z position, and the cell gets a fixed row height.
 */
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.DataIterators
{
    public class KineticMatrixNumericDataIterator : MatrixDataIteratorBase<double>
    {
        private const int PointRowHeight = 48;
        private readonly double _lower;
        private readonly double _upper;

        public KineticMatrixNumericDataIterator( MatrixData<double> matrixData, GridContentSize gridContentSize, LayoutGridStyle gridStyle, IStyleProvider styleProvider )
            : base( matrixData, gridContentSize, gridStyle, styleProvider ) {
            // This has to run in the constructor because _lower and _upper are readonly and are
            // filled through the out parameters.
            MatrixHelpers.ResolveMatrixExtremes( MatrixData.Matrix, out _lower, out _upper, true );
        }

        protected override CellType DataCellType => CellType.KineticDataTemplate;

        protected override IEnumerable<CellData> EnumeratePoints( IPosition position, int zPositionIndex )
        {
            yield return new CellData(
                new CellValue( GetPathDataText( position ) ), CreatePointCellStyle( zPositionIndex ) );
        }

        private string GetPathDataText(IPosition position)
        {
            var position1D = position as Position1D<double>;
            if ( position1D != null )
            {
                return position1D.GetPathData( _lower, _upper, KineticScalingType.Plate, true );
            }

            var position2D = position as Position2D<double>;
            if ( position2D != null )
            {
                return position2D.GetPathData( _lower, _upper, KineticScalingType.Plate, true );
            }

            // Positions that are neither one- nor two-dimensional double positions produce an
            // empty path.
            return "";
        }

        private CellStyle CreatePointCellStyle( int zPositionIndex )
        {
            var reference =
                DataPointReference.FromMatrix(
                    this.MatrixData.Address, zPositionIndex, 0 );

            var dataPointStyle = StyleProvider.GetStyle( reference );

            var style = CreateValueCellStyle( reference, dataPointStyle );

            style.RowHeight = PointRowHeight;

            style.IsReadOnly = true;

            return style;
        }
    }
}
