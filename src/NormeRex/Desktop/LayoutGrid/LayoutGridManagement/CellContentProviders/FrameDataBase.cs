/*
 * Builds the read-only header cells that frame a layout grid. Subclasses decide which headers run
 * along the horizontal and vertical edges, and they read the grid dimensions from the shared
 * GridContentSize passed in at construction. They call GetHeaderData to turn each label into a
 * centred cell, with either a chosen background or the default one.
 */
using System.Collections.Generic;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.DataIterators;
using System.Windows;
using System.Windows.Media;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellContentProviders
{
    public abstract class FrameDataBase : IFrameData
    {
        /// <summary>
        /// The fallback header background, used by the one-argument GetHeaderData and by
        /// ListFrameData when cell colouring is turned off.
        /// </summary>
        protected static readonly Color DefaultHeaderBackgroundColor = Colors.LightGray;

        private readonly GridContentSize _gridContentSize;

        protected FrameDataBase(GridContentSize gridContentSize)
        {
            _gridContentSize = gridContentSize;
        }

        protected GridContentSize GridContentSize => _gridContentSize;

        public abstract IEnumerable<CellData> EnumerateHorizontalFrameData(IEnumerable<IMatrixDataIterator> matrixData);

        public abstract IEnumerable<CellData> EnumerateVerticalFrameData(IEnumerable<IMatrixDataIterator> matrixData);

        /// <summary>
        /// Overload for callers that need no special colour; it forwards the default grey.
        /// </summary>
        protected CellData GetHeaderData(string header)
        {
            return GetHeaderData(header, DefaultHeaderBackgroundColor);
        }

        protected CellData GetHeaderData(string header, Color color)
        {
            return new(new CellValue(header), CreateCellStyle(color));
        }

        /// <summary>
        /// A new CellStyle is built on every call, so header cells never share one style instance.
        /// Each style is typed as Header and is read-only.
        /// </summary>
        private CellStyle CreateCellStyle(Color color) => new()
                                                            {
                                                                Type = CellType.Header,
                                                                IsReadOnly = true,
                                                                Background = color,
                                                                VerticalAlignment = VerticalAlignment.Center,
                                                                HorizontalAlignment = HorizontalAlignment.Center
                                                            };
    }
}
