/*
 * Maps grid cell positions to the CellData drawn there, using linear searches by row and column or
 * by data point reference.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;
using Syncfusion.Windows.Controls.Grid;

namespace NormeRex.Desktop.LayoutGrid
{
	public class LayoutVisualPointAddresses : List<LayoutVisualPointAddress>
	{
		#region Public Methods

		/// <summary>
		/// Only the first entry for a row and column is kept; adding a position that is already
		/// listed does nothing.
		/// </summary>
		public void Add(GridStyleInfo cell, CellData cellData)
		{
			if (Get(cell) == null)
			{
				Add(new LayoutVisualPointAddress(cell.RowIndex, cell.ColumnIndex, cellData));
			}
		}

		public CellData Get(GridStyleInfo cell)
		{
			var cellData = this.FirstOrDefault(x => x.ZRowIndex.Equals(cell.RowIndex) && x.ZColumnIndex.Equals(cell.ColumnIndex));

			if (cellData == null)
			{
				return null;
			}

			return cellData.CellData;
		}

		public LayoutVisualPointAddress Get(DataPointReference reference)
		{
			// Returns the first entry whose cell address equals the reference; entries with a null
			// address never match.
			return this.FirstOrDefault(x => x.CellData.Value.Address?.Equals(reference) == true);
		}

		#endregion
	}
}
