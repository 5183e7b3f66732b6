/*
 * Builds CastHelpers.GridCellIterator2 instances from a layout style and a content size that are
 * captured and null-checked at construction. It takes the same inputs as GridCellIteratorFactory
 * and implements the same ICellIteratorFactory contract, so the two factories can be swapped
 * without changing callers. Only the iterator type returned by Create differs between them.
 */
using System;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellIterators;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Factories
{    
    public class ListCellIteratorFactory : ICellIteratorFactory
    {
        private readonly LayoutGridStyle layoutGridStyle;
        private readonly GridContentSize gridContentSize;

        public ListCellIteratorFactory(LayoutGridStyle layoutGridStyle, GridContentSize gridContentSize)
        {
            this.layoutGridStyle = layoutGridStyle ?? throw new ArgumentNullException(nameof(layoutGridStyle));
            this.gridContentSize = gridContentSize ?? throw new ArgumentNullException(nameof(gridContentSize));
        }

        private LayoutGridStyle LayoutGridStyle
        {
            get
            {
                return this.layoutGridStyle;
            }
        }

        private GridContentSize GridContentSize
        {
            get
            {
                return this.gridContentSize;
            }
        }

        public ICellIterator Create()
        {
            // A new iterator is built on every call from the same stored style and size.
            return new CastHelpers.GridCellIterator2(this.LayoutGridStyle, GridContentSize);
        }
    }
}
