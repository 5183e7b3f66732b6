/*
 * Builds one parameter per column of the measurement matrix and exports them as column references.
 * The constructor fills the column array once from Width, and both Parameters and Export read that
 * same array, so exported columns keep creation order. Each label comes from the base class's
 * GetPositionRange.
 */
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Wizard.Steps;
using System.Collections.Generic;
using System.Linq;

namespace BuildMetadata
{
	internal class ColumnsMatrixContentViewModel : MatrixContentViewModel
	{
		#region Constructors

		public ColumnsMatrixContentViewModel(SupportedMeasurements measurements)
			: base(measurements)
		{
			this.columns = this.CreateDefaultColumns().ToArray();
		}

		#endregion

		#region Properties
		public override IReadOnlyCollection<CellsParameterViewModel> Parameters { get { return this.Columns; } }
		private CellsColumnParameterViewModel[] Columns { get { return this.columns; } }

		#endregion

		#region Methods
		public override MatrixReferencesBase Export() => new ColumnsMatrixReferences { Columns = this.Columns.Select(c => c.Export()).ToArray() };

		private IEnumerable<CellsColumnParameterViewModel> CreateDefaultColumns()
		{
			// One parameter per column index 0..Width-1, labelled one-based: for Width 12, index 0
			// becomes "Column 1" followed by its position range in parentheses. Width 0 yields no
			// columns.
			return Enumerable.Range(0, Measurements.Width).Select(index => new CellsColumnParameterViewModel(index, string.Format("Column {0} ({1})", index + 1, this.GetColumnRange(index))));
		}

		private string GetColumnRange(int index)
		{
			// The end position assumes positions are numbered row by row, Width per row, so the
			// column's last cell sits on row Height-1. For Width 12, Height 8 and index 2, the end
			// is 12*7+2 = 86, giving range 2 -> 86.
			return this.GetPositionRange(index, Measurements.Width * (Measurements.Height - 1) + index);
		}
		#endregion

		#region Fields

		private readonly CellsColumnParameterViewModel[] columns;
		#endregion
	}
}
