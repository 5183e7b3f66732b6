/*
 * Produces the frame headers for the list layout. That layout has no column headers. It has one
 * side header per position, labelled by PositionHelpers.GetPositionId. Each header takes its
 * colour from the style provider when the grid style colours content cells, and the default header
 * grey otherwise.
 */
using System.Collections.Generic;
using System.Windows.Media;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.DataIterators;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellContentProviders
{
    public class ListFrameData : FrameDataBase
    {
        private readonly LayoutGridStyle _gridStyle;
        private readonly IStyleProvider _styleProvider;

        public ListFrameData(LayoutGridStyle gridStyle, GridContentSize gridContentSize, IStyleProvider styleProvider)
            : base(gridContentSize)
        {
            _gridStyle = gridStyle;
            _styleProvider = styleProvider;
        }

        private LayoutGridStyle GridStyle => _gridStyle;

        private IStyleProvider StyleProvider => _styleProvider;

        /// <summary>
        /// The list layout has no column headers, so this yields an empty sequence.
        /// </summary>
        public override IEnumerable<CellData> EnumerateHorizontalFrameData(IEnumerable<IMatrixDataIterator> matrixData)
        {
            yield break;
        }

        public override IEnumerable<CellData> EnumerateVerticalFrameData(IEnumerable<IMatrixDataIterator> matrixData)
        {
            // Positions are indexed from 0 to PositionsCount − 1. A PositionsCount of 3 yields
            // headers for indices 0, 1 and 2. The matrixData argument is ignored, so there is one
            // header per position, not one per matrix.
            for (var index = 0; index < GridContentSize.PositionsCount; index++)
            {
                yield return GetHeaderData(
                                            PositionHelpers.GetPositionId(index, GridContentSize.MatrixWidth), 
                                            ColorForIndex(index)
                                          );
            }
        }

        private Color ColorForIndex(int index)
        {
            if (GridStyle.ColorContentCells)
            {
                // The first two arguments are fixed at 0, so a header's colour depends only on its
                // position index.
                var dataPointReference = new DataPointReference(0, 0, index);
                return StyleProvider.GetStyle(dataPointReference).BackgroundColor;
            }

            return DefaultHeaderBackgroundColor;
        }
    }
}
