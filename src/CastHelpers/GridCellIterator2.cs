/*
 * Produces the cell addresses for a grid laid out in vertical bands: a frame column of row spans
 * at column 0, then a name cell and a content block for each position, with the positions stacked
 * downward. All methods read and move the base class's shared ContentOffset, so the order in which
 * callers enumerate them decides where cells land.
 */
using System.Collections.Generic;
using System.Linq;

using NormeRex.Desktop.LayoutGrid;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellIterators;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;
// ReSharper disable LoopCanBeConvertedToQuery

namespace CastHelpers
{
    internal class GridCellIterator2 : CellIteratorBase
    {
        private const int SingleCell = 1;
        
        public GridCellIterator2(LayoutGridStyle style, GridContentSize gridContentSize) 
            : base(style, gridContentSize)
        {}

        public override IEnumerable<CellAddress> GetHorizontalFrame()
        {
            yield break;
        }

        public override IEnumerable<CellAddress> GetVerticalFrame()
        {
            // This is an iterator, so the shift to the next column happens on first enumeration
            // rather than on the call. The sequence never ends, so the caller must stop taking
            // cells.
            ContentOffset = ContentOffset.NextColumn();
            var rowCounter = LayoutGridStyle.IncludeMatrixHeaders ? SingleCell : 0;
            
            while (true)
            {
                yield return GetVerticalFrameCell(ref rowCounter);
            }
        }
        
        public override IEnumerable<CellAddress> GetNameCell()
        {
            // The name cell is one position wide and one row high, and the offset moves down only
            // once this is enumerated.
            var cell = new CellAddress(ContentOffset.Row, ContentOffset.Column, PositionWidth, SingleCell);
            ContentOffset = ContentOffset.NextRow();
            yield return cell;
        }

        public override IEnumerable<CellAddress> GetContentCells()
        {
            var contentCells = Enumerable.Empty<CellAddress>();
            
            for (var positionIndex = 0; positionIndex < GridContentSize.PositionsCount; positionIndex++)
            {
                contentCells = contentCells.Concat(CellsInPosition(ContentOffset.Row, ContentOffset.Column));
                // The start row and column are read when Concat is built, so each block keeps its
                // own start. For example, height 2, width 3, start (1,1) and two positions give
                // rows 1–2, then rows 3–4, in columns 1–3.
                ContentOffset = new Offset(ContentOffset.Row + PositionHeight, ContentOffset.Column);
            }

            // Goes back to the top row and moves right by one position width. With zero positions no cells
            // are returned, but the column still moves.
            ContentOffset = new Offset(0, ContentOffset.Column + PositionWidth);
            return contentCells;
        }

        private IEnumerable<CellAddress> CellsInPosition(int startRow, int startColumn)
        {
            for (var calibratorCounter = 0; calibratorCounter < PositionHeight; calibratorCounter++)
            {
                for (var sampleCounter = 0; sampleCounter < PositionWidth; sampleCounter++)
                {
                    yield return CellAddress.Cell(startRow + calibratorCounter, startColumn + sampleCounter);
                }
            }
        }
        
        private CellAddress GetVerticalFrameCell(ref int rowCounter)
        {
            // With headers on and PositionHeight 3, the frame cells start at rows 1, 4 and 7.
            var cell = new CellAddress(rowCounter, 0, 1, PositionHeight);
            rowCounter += PositionHeight;
            return cell;
        }
    }
}
