/*
 * Draws a layout grid by pairing cell addresses from an iterator with cell data in order and
 * writing the resulting cells into the layout. Render rebuilds the container data and creates a
 * new iterator. It then draws the horizontal and vertical frame headers, followed by each matrix's
 * name cell and content cells, all through that one iterator. Addresses and data are matched by
 * position, so their sequences must line up.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellContentProviders;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellIterators;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.DataIterators;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Factories;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;


namespace NormeRex.Desktop.LayoutGrid
{
	public class LayoutArtist
	{
		private readonly ILayoutVisual layout;
		private readonly ICellIteratorFactory factory;
		private readonly IContainerDataBuilder dataBuilder;
		private readonly IFrameData frameData;
		/// <summary>
		/// Assigned by Render before any of the rendering helpers read it.
		/// </summary>
		private IContainerData containerData;
		private ICellIterator iterator;

		public LayoutArtist(ILayoutVisual layout, ICellIteratorFactory factory, IContainerDataBuilder dataBuilder, IFrameData frameData)
		{
			this.layout = layout;
			this.factory = factory;
			this.dataBuilder = dataBuilder;
			this.frameData = frameData;
		}

		private ILayoutVisual Layout => layout;

		private ICellIteratorFactory Factory => factory;

		private IContainerDataBuilder DataBuilder => dataBuilder;

		private IFrameData FrameData => frameData;

		private IContainerData ContainerData
		{
			get => containerData;
			set => containerData = value;
		}

		private ICellIterator Iterator
		{
			get => iterator;
			set => iterator = value;
		}

		public void Render()
		{
			ContainerData = DataBuilder.Build();
			Iterator = Factory.Create();
			RenderFrameNames();
			RenderContent();
		}

		private void RenderFrameNames()
		{
			RenderHorizontalFrame();
			RenderVerticalFrame();
		}

		private void RenderHorizontalFrame()
		{
			IEnumerable<CellAddress> addresses = Iterator.GetHorizontalFrame();
			IEnumerable<CellData> data = FrameData.EnumerateHorizontalFrameData(ContainerData.Matrices);
			AssignCellsToLayout(MakeCells(addresses, data));
		}

		private void RenderVerticalFrame()
		{
			IEnumerable<CellAddress> addresses = Iterator.GetVerticalFrame();
			IEnumerable<CellData> data = FrameData.EnumerateVerticalFrameData(ContainerData.Matrices);
			AssignCellsToLayout(MakeCells(addresses, data));
		}

		private void RenderContent()
		{
			// Name and content addresses are requested again from the shared iterator for every
			// matrix.
			foreach (IMatrixDataIterator matrix in ContainerData.Matrices)
			{
				IEnumerable<Cell> nameCells = MakeCells(Iterator.GetNameCell(), matrix.GetMatrixName());
				AssignCellsToLayout(nameCells);
				IEnumerable<Cell> contentCells = MakeCells(Iterator.GetContentCells(), matrix.EnumerateData());
				AssignCellsToLayout(contentCells);
			}
		}

		private IEnumerable<Cell> MakeCells(IEnumerable<CellAddress> addresses, IEnumerable<CellData> data)
		{
			// Zip stops at the shorter sequence, so 5 addresses with 3 values give 3 cells; extra
			// addresses get no cell and extra data is dropped. Nothing is evaluated until
			// AssignCellsToLayout enumerates the result.
			return data.Zip(addresses, (cellData, address) => new Cell(address, cellData));
		}

		private void AssignCellsToLayout(IEnumerable<Cell> cells)
		{
			foreach (Cell cell in cells)
			{
				Layout.SetCell(cell);
			}
		}
	}
}
