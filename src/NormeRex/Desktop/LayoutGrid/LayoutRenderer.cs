/*
 * Draws typed containers onto a layout visual. Render picks a cell iterator factory and frame data
 * from the style's mode, asks the subclass for a container data builder, and hands all three to a
 * LayoutArtist that does the drawing. The visual, containers, content size and matrix list are
 * fixed at construction and shared by every Render call. Subclasses fix the element type and
 * supply only the builder.
 */
using System;
using System.Collections.Generic;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Factories;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellContentProviders;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.LayoutGrid
{
	public abstract class LayoutRenderer<T> : ILayoutRenderer
	{
		#region Private readonly fields

		private readonly ILayoutVisual _layoutVisual;
		private readonly ContainersBase<T> _containers;
		private readonly GridContentSize _gridContentSize;
		private readonly IReadOnlyList<DataPointReference> _matrixToShow;

		#endregion

		#region Constructors

		/// <summary>
		/// All four arguments are required; a null one throws ArgumentNullException here rather
		/// than later inside Render.
		/// </summary>
		protected LayoutRenderer(ILayoutVisual layoutVisual, ContainersBase<T> containers, GridContentSize gridContentSize, IReadOnlyList<DataPointReference> matrixToShow)
		{
			_layoutVisual = layoutVisual ?? throw new ArgumentNullException(nameof(layoutVisual));
			_containers = containers ?? throw new ArgumentNullException(nameof(containers));
			_gridContentSize = gridContentSize ?? throw new ArgumentNullException(nameof(gridContentSize));
			_matrixToShow = matrixToShow ?? throw new ArgumentNullException(nameof(matrixToShow));
		}

		#endregion

		#region Protected Properties

		protected ILayoutVisual LayoutVisual
		{
			get
			{
				return _layoutVisual;
			}
		}

		protected ContainersBase<T> Containers
		{
			get
			{
				return _containers;
			}
		}

		protected GridContentSize GridContentSize
		{
			get
			{
				return _gridContentSize;
			}
		}

		protected IReadOnlyList<DataPointReference> MatrixToShow
		{
			get
			{
				return _matrixToShow;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Each call builds a new LayoutArtist from the style and style provider passed in, so one
		/// renderer can redraw with different settings.
		/// </summary>
		public void Render(LayoutGridStyle layoutGridStyle, IStyleProvider styleProvider)
		{
			var cellIteratorFactory = GetCellIteratorFactory(layoutGridStyle);
			var containerDataBuilder = GetContainerDataBuilder(layoutGridStyle, styleProvider);
			var frameData = GetFrameData(layoutGridStyle, styleProvider);

			var layoutArtist = new LayoutArtist(LayoutVisual, cellIteratorFactory, containerDataBuilder, frameData);
			layoutArtist.Render();
		}

		#endregion

		#region Private Methods

		private ICellIteratorFactory GetCellIteratorFactory(LayoutGridStyle layoutGridStyle)
		{
			switch (layoutGridStyle.LayoutGridMode)
			{
				case LayoutGridMode.Grid:
					return new GridCellIteratorFactory(layoutGridStyle, GridContentSize);
				default:
					// Every mode other than Grid falls back to the list iterator factory.
					return new ListCellIteratorFactory(layoutGridStyle, GridContentSize);
			}
		}

		private IFrameData GetFrameData(LayoutGridStyle layoutGridStyle, IStyleProvider styleProvider)
		{
			switch (layoutGridStyle.LayoutGridMode)
			{
				case LayoutGridMode.Grid:
					return new GridFrameData(GridContentSize);
				default:
					// List frame data also needs the style and style provider, while grid frame
					// data uses only the content size.
					return new ListFrameData(layoutGridStyle, GridContentSize, styleProvider);
			}
		}

		#endregion

		/// <summary>
		/// Supplies the cell content builder for the element type; Render calls it once per render.
		/// </summary>
		protected abstract IContainerDataBuilder GetContainerDataBuilder(LayoutGridStyle layoutGridStyle, IStyleProvider styleProvider);
	}
}
