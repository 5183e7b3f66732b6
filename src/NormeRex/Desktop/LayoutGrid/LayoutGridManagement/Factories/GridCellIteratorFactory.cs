/*
 * Builds GridCellIterator instances from a layout style and a content size that are captured once
 * at construction. Each Create call returns a new iterator over those same two objects. Both
 * inputs are null-checked in the constructor, so a missing style or size fails when the factory is
 * built rather than later, when an iterator is first requested.
 */
using System;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellIterators;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Factories
{    
    public class GridCellIteratorFactory : ICellIteratorFactory
    {
        private readonly LayoutGridStyle layoutGridStyle;

        private readonly GridContentSize gridContentSize;

        public GridCellIteratorFactory(LayoutGridStyle layoutGridStyle, GridContentSize gridContentSize)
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
            // A new iterator is built on every call; the factory keeps no reference to the
            // iterators it hands out.
            return new GridCellIterator(this.LayoutGridStyle, GridContentSize);
        }
    }
}
