/*
 * Pairs a grid row and column index with the CellData shown there; LayoutVisualPointAddresses
 * searches these entries by position or by data point reference.
 */
using NormeRex.Data.Pmc;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.LayoutGrid
{
	public class LayoutVisualPointAddress
	{
		#region Private readonly fields

		private readonly int _zRowIndex;
		private readonly int _zColumnIndex;
		private readonly CellData _cellData;

		#endregion

		#region Constructors

		public LayoutVisualPointAddress(int zRowIndex, int zColumnIndex, CellData cellData)
		{
			_zRowIndex = zRowIndex;
			_zColumnIndex = zColumnIndex;
			_cellData = cellData;
		}

		#endregion

		#region Public Properties

		public int ZRowIndex
		{
			get
			{
				return _zRowIndex;
			}
		}

		public int ZColumnIndex
		{
			get
			{
				return _zColumnIndex;
			}
		}

		public CellData CellData
		{
			get
			{
				return _cellData;
			}
		}

		#endregion
	}
}
