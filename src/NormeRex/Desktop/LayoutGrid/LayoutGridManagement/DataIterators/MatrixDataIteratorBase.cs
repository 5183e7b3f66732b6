/*
 * Turns a matrix of positions into a flat stream of layout-grid cells. GetMatrixName yields an
 * optional header cell with the matrix name. EnumerateData walks every position slot the grid
 * content size allows: each slot becomes either a block of disabled empty cells or the cells a
 * subclass yields for the position's points. Subclasses supply the data cell type and the point
 * enumeration, and build value cells through CreateValueCellStyle, which applies the grid style's
 * colouring and border options. Empty cells take their background from the style provider, looked
 * up for each data point reference.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.DataIterators
{
    public abstract class MatrixDataIteratorBase<T> : IMatrixDataIterator
    {
        #region Fields

        private readonly MatrixData<T> m_MatrixData;
        private readonly GridContentSize m_GridContentSize;
        private readonly LayoutGridStyle m_GridStyle;
        private readonly IStyleProvider m_StyleProvider;

        #endregion

        #region Constructors

        protected MatrixDataIteratorBase(
            MatrixData<T>   matrixData,
            GridContentSize gridContentSize,
            LayoutGridStyle gridStyle,
            IStyleProvider  styleProvider)
        {
            if (matrixData == null)
            {
                throw new ArgumentNullException("matrixData");
            }

            if (gridContentSize == null)
            {
                throw new ArgumentNullException("gridContentSize");
            }

            if (gridStyle == null)
            {
                throw new ArgumentNullException("gridStyle");
            }

            m_MatrixData      = matrixData;
            m_GridContentSize = gridContentSize;
            m_GridStyle       = gridStyle;
            m_StyleProvider   = styleProvider;
        }

        #endregion

        #region Constants

        /// <summary>
        /// A new Pen is built on every access, so each border side assigned in ApplyCellBorders
        /// gets its own instance.
        /// </summary>
        private static Pen DefaultCellBorderPen
        {
            get { return new Pen(Brushes.Black, 1); }
        }

        private static Color MatrixHeaderCellColor
        {
            get { return Colors.CornflowerBlue; }
        }

        private static Color DataValueForegroundColor
        {
            get { return Colors.Black; }
        }

        private static Color DataValueBackgroundColor
        {
            get { return Colors.White; }
        }

        #endregion

        #region Properties

        protected MatrixData<T> MatrixData
        {
            get { return m_MatrixData; }
        }

        protected GridContentSize GridContentSize
        {
            get { return m_GridContentSize; }
        }

        protected LayoutGridStyle GridStyle
        {
            get { return m_GridStyle; }
        }

        protected IStyleProvider StyleProvider
        {
            get { return m_StyleProvider; }
        }

        /// <summary>
        /// Used as the Type of every value cell built by CreateValueCellStyle, so a subclass sets
        /// the cell type for all its data cells here.
        /// </summary>
        protected abstract CellType DataCellType { get; }

        #endregion

        #region IMatrixDataIterator implementation

        /// <summary>
        /// Yields either nothing or exactly one header cell, depending on IncludeMatrixHeaders.
        /// </summary>
        public IEnumerable<CellData> GetMatrixName()
        {
            if (GridStyle.IncludeMatrixHeaders)
            {
                yield return new CellData(
                    new CellValue(MatrixData.MatrixName, MatrixData.Address),
                    CreateHeaderCellStyle());
            }
        }

        public IEnumerable<CellData> EnumerateData()
        {
            // The slot count comes from the grid size, not the matrix. For example, a 3 by 2 grid
            // gives 6 slots, and if the matrix holds only 4 positions, slots 4 and 5 fall through
            // to empty ranges.
            for (var zPositionIndex = 0;
                zPositionIndex < GridContentSize.MatrixWidth * GridContentSize.MatrixHeight;
                ++zPositionIndex)
            {
                // Indices at or past NumPositions are treated as a missing position, so the matrix
                // indexer is only called for indices below NumPositions.
                var position = zPositionIndex < MatrixData.Matrix.NumPositions
                    ? MatrixData.Matrix[zPositionIndex]
                    : null;

                IEnumerable<CellData> dataValues;
                
                // If no position encountered, return a range of empty cells instead!
                if (null == position || !position.HasPoints)
                {
                    dataValues = CreateEmptyRange(zPositionIndex);
                }

                // Otherwise, enumerate the data points for the position.
                else
                {
                    dataValues = EnumeratePoints(position, zPositionIndex);
                }

                // The cells are flattened lazily, so no slot is computed until the caller
                // enumerates that far.
                foreach (var item in dataValues)
                {
                    yield return item;
                }
            }
        }

        protected abstract IEnumerable<CellData> EnumeratePoints(
            IPosition position,
            int    zPositionIndex);

        #endregion

        #region Helper methods

        /// <summary>
        /// Yields PositionHeight times PositionWidth cells, using the loop index as the point
        /// index. For example, a 2 by 3 position gives points 0 to 5. Each point's style is still
        /// fetched, so empty cells can show their content colour.
        /// </summary>
        private IEnumerable<CellData> CreateEmptyRange(int zPositionIndex)
        {
            for (var index = 0;
                index < GridContentSize.PositionHeight * GridContentSize.PositionWidth;
                ++index)
            {
                var dataPointReference = DataPointReference.FromMatrix(MatrixData.Address, zPositionIndex, index);
                var dataPointStyle     = StyleProvider.GetStyle(dataPointReference);
                var dataPointColor     = GetCellContentColorIfAny(dataPointStyle);
                var cellStyle          = CreateEmptyCellStyle(dataPointColor);

                // The text is empty, and CreateEmptyCellStyle also sets the foreground to the
                // background colour.
                yield return new CellData(new CellValue(string.Empty), cellStyle);
            }
        }

        /// <summary>
        /// Foreground is set to the same colour as the background, so any text drawn in the cell
        /// blends in. When content colouring is off, both stay null. The cell is both disabled and
        /// read-only.
        /// </summary>
        private CellStyle CreateEmptyCellStyle(Color? background)
        {
            return new CellStyle
                   {
                       Type = CellType.Value,
                       ValueType = typeof(string),
                       VerticalAlignment = VerticalAlignment.Center,
                       Background = background,
                       Foreground = background,
                       Enabled = false,
                       IsReadOnly = true,
                   };
        }

        private CellStyle CreateHeaderCellStyle()
        {
            return new CellStyle
                   {
                       Type = CellType.Header,
                       Background = MatrixHeaderCellColor,
                       VerticalAlignment = VerticalAlignment.Center,
                       HorizontalAlignment = HorizontalAlignment.Center,
                       IsReadOnly = true,
                   };
        }

        /// <summary>
        /// A cell is read-only when its point type is Readonly or Hidden. Its background is set
        /// only when the grid colours content cells. Borders are added only when ShowCellBorders is
        /// on.
        /// </summary>
        protected CellStyle CreateValueCellStyle(
            DataPointReference dataPointReference,
            DataPointStyle     dataPointStyle)
        {
            var cellStyle = new CellStyle
                            {
                                Type    = DataCellType,
                                VerticalAlignment = VerticalAlignment.Center,
                                Foreground        = DataValueForegroundColor,
                                Background        = GetCellContentColorIfAny(dataPointStyle),
                                IsReadOnly        = dataPointStyle.Type == DataPointType.Readonly 
                                                   || dataPointStyle.Type == DataPointType.Hidden,
                            };

            if (GridStyle.ShowCellBorders)
            {
                ApplyCellBorders(cellStyle, dataPointReference);
            }

            return cellStyle;
        }

        /// <summary>
        /// Returning null leaves the cell's background unset rather than forcing a colour, whenever
        /// content colouring is off.
        /// </summary>
        private Color? GetCellContentColorIfAny(DataPointStyle dataPointStyle)
        {
            if (!GridStyle.ColorContentCells)
            {
                return null;
            }

            return dataPointStyle.BackgroundColor;
        }

        /// <summary>
        /// Outlines each position block by giving the edge cells of the block a border on their
        /// outer side. Row and column are compared against 1 and the position size, so they are
        /// treated as 1-based. For example, in a position 3 wide and 2 high, the cell at row 1,
        /// column 3 gets top and right borders, and the single cell of a 1 by 1 position gets all
        /// four.
        /// </summary>
        private void ApplyCellBorders(CellStyle cellStyle, DataPointReference reference)
        {
            var point = reference.Point;
            var positionWidth  = GridContentSize.PositionWidth;
            var positionHeight = GridContentSize.PositionHeight;
            var row    = PositionHelpers.GetRowFromPos(point, positionWidth);
            var column = PositionHelpers.GetColFromPos(point, positionWidth);

            if (row == 1)
            {
                cellStyle.Borders.Top = DefaultCellBorderPen;
            }

            if (column == positionWidth)
            {
                cellStyle.Borders.Right = DefaultCellBorderPen;
            }

            if (row == positionHeight)
            {
                cellStyle.Borders.Bottom = DefaultCellBorderPen;
            }

            if (column == 1)
            {
                cellStyle.Borders.Left = DefaultCellBorderPen;
            }
        }

        #endregion
    }
}
