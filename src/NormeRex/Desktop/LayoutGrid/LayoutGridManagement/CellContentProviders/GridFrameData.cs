/*
 * Produces the frame headers for the grid layout. The top edge gets one numbered column header per
 * matrix column. The side edge gets one row label for every row of every matrix, so the labels are
 * repeated for each matrix stacked in the grid.
 */
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.DataIterators;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellContentProviders
{
    public class GridFrameData : FrameDataBase
    {
        public GridFrameData(GridContentSize gridContentSize)
            : base(gridContentSize)
        {

        }
            
        public override IEnumerable<CellData> EnumerateHorizontalFrameData(IEnumerable<IMatrixDataIterator> matrixData)
        {
            // Columns are numbered from 1, so a MatrixWidth of 3 yields "1", "2", "3", and a width
            // of 0 yields no headers. The matrixData argument is not used here.
            for (var matrixWidthIndex = 1; matrixWidthIndex <= GridContentSize.MatrixWidth; matrixWidthIndex++)
            {                    
                // The "D" format writes plain decimal digits with no group separators.
                var headerData = matrixWidthIndex.ToString("D");                                          
                yield return GetHeaderData(headerData);
            }
        }

        public override IEnumerable<CellData> EnumerateVerticalFrameData(IEnumerable<IMatrixDataIterator> matrixData)
        {
            // The labels are emitted once per matrix: with 2 matrices and a MatrixHeight of 4,
            // this yields 8 header cells, labels 1–4 twice.
            foreach (var matrix in matrixData)
            {                
                for (var matrixHeightIndex = 1; matrixHeightIndex <= GridContentSize.MatrixHeight; matrixHeightIndex++)
                {                    
                    var headerData = PositionHelpers.GetRowStringRepresentation(matrixHeightIndex);                        
                    yield return GetHeaderData(headerData);
                }                                            
            }
        }
    }
}
