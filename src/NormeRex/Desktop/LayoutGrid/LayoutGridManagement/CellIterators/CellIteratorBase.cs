/*
 * Holds the shared state for iterators that turn a grid's style and content size into cell
 * addresses. The state is a required style, a required content size and a mutable content offset
 * that subclasses advance as they emit frame, name and content cells, so later calls start where
 * earlier ones left off.
 */
using System.Collections.Generic;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellIterators
{
	public abstract class CellIteratorBase : ICellIterator
	{
		private readonly LayoutGridStyle _layoutGridStyle;
		private readonly GridContentSize _gridContentSize;

		/// <summary>
		/// Starts at row 0, column 0 and is the only mutable state in the base; subclasses read and
		/// replace it as a cursor.
		/// </summary>
		private Offset _contentOffset = new Offset(0, 0);

		/// <summary>
		/// Both arguments are required, and a null throws ArgumentNullException here at
		/// construction.
		/// </summary>
		protected CellIteratorBase(LayoutGridStyle layoutGridStyle,
								   GridContentSize gridContentSize)
		{
			_layoutGridStyle = layoutGridStyle ?? throw new System.ArgumentNullException(nameof(layoutGridStyle));
			_gridContentSize = gridContentSize ?? throw new System.ArgumentNullException(nameof(gridContentSize));
		}

		#region Properties

		protected LayoutGridStyle LayoutGridStyle => _layoutGridStyle;

		protected GridContentSize GridContentSize => _gridContentSize;

		/// <summary>
		/// These dimensions are read from the content size on every access, not cached.
		/// </summary>
		protected int MatrixWidth => GridContentSize.MatrixWidth;

		protected int MatrixHeight => GridContentSize.MatrixHeight;

		protected int PositionWidth => GridContentSize.PositionWidth;

		protected int PositionHeight => GridContentSize.PositionHeight;

		protected Offset ContentOffset { get => _contentOffset; set => _contentOffset = value; }

		#endregion Properties

		#region Implementation of ICellIterator

		public abstract IEnumerable<CellAddress> GetHorizontalFrame();

		public abstract IEnumerable<CellAddress> GetVerticalFrame();

		public abstract IEnumerable<CellAddress> GetNameCell();

		public abstract IEnumerable<CellAddress> GetContentCells();

		#endregion
	}
}
