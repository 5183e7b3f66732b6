/*
 * Wraps a single grid parameter that spans every well of the measurement and exports it as the
 * DataReference of a GridMatrixReferences. The grid is created once in the constructor, and
 * Parameters exposes it through AsArray.
 */
using NormeRex;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Wizard.Steps;
using System.Collections.Generic;

namespace BuildMetadata
{
	internal class GridMatrixContentViewModel : MatrixContentViewModel
	{
		#region Constructors

		public GridMatrixContentViewModel(SupportedMeasurements measurements)
			: base(measurements)
		{
			this.grid = CreateDefaultGrid();
		}

		#endregion

		#region Properties
		private CellsGridParameterViewModel Grid { get { return this.grid; } }

		public override IReadOnlyCollection<CellsParameterViewModel> Parameters { get { return Grid.AsArray(); } }
		#endregion

		#region Methods

		public override MatrixReferencesBase Export()
		{
			return new GridMatrixReferences { DataReference = Grid.Export() };
		}

		private CellsGridParameterViewModel CreateDefaultGrid()
		{
			// Range runs from position 0 to the last well: for 96 wells the end index is 95, since
			// positions are zero-based.
			return new CellsGridParameterViewModel(this.GetPositionRange(0, this.Measurements.GetNumWells() - 1));
		}

		#endregion

		#region Fields

		private readonly CellsGridParameterViewModel grid;
		#endregion
	}
}
