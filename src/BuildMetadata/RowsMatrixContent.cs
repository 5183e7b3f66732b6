/*
 * Creates one row parameter for each row of the measurement grid, and each row covers a contiguous
 * block of Width positions. Rows are kept in a list because CreateParameter can append more rows
 * after construction. The command that adds rows may run only when the measurements report a rack.
 * Export maps each row in list order into a rows reference object.
 */
namespace BuildMetadata
{
    using System.Collections.Generic;
    using System.Linq;

    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Wizard.Steps;

    /// <summary>
    /// Stores and exports the measurements of cells belonging to rows
    /// </summary>
    /// <seealso cref="NormeRex.Desktop.Wizard.Steps.MatrixContentViewModel"/>
    /// <seealso cref="NormeRex.Data.Xml.RowCellsReference" />
    internal class RowsMatrixContent : MatrixContentViewModel
    {
        /// <summary>
        /// A list rather than an array because CreateParameter appends to it.
        /// </summary>
        private readonly List<CellsRowParameterViewModel> rows;

        public RowsMatrixContent(SupportedMeasurements measurements)
            : base(measurements)
        {
            // ToList runs the query once, so edits to the row view models persist.
            this.rows = this.CreateRows().ToList();
        }

        /// <inheritdoc />
        public override IReadOnlyCollection<CellsParameterViewModel> Parameters
        {
            get
            {
                return this.Rows;
            }
        }

        private List<CellsRowParameterViewModel> Rows
        {
            get
            {
                return this.rows;
            }
        }

        /// <inheritdoc />
        public override string CreateParameterCommandName
        {
            get
            {
                return "Add Row";
            }
        }

        /// <inheritdoc />
        public override bool CanEditParameters
        {
            get
            {
                // Rows may be added only when the measurements are a rack.
                return this.Measurements.IsRack;
            }
        }

        /// <summary>
        /// Export the row parameters to a <see cref="MatrixReferencesBase"/>
        /// </summary>
        /// <returns>A row matrix reference</returns>
        public override MatrixReferencesBase Export()
        {
            return new RowsMatrixReferences() { Rows = this.Rows.Select(i => i.Export()).ToArray() };
        }

        /// <inheritdoc />
        protected override void CreateParameter()
        {
            // The new index equals the current count, so numbering continues: with 4 rows, this
            // adds index 4, labelled "Row 5".
            this.Rows.Add(this.CreateRow(this.Rows.Count));
        }

        private IEnumerable<CellsRowParameterViewModel> CreateRows()
        {
            // Produces Height rows with indices 0 through Height minus 1.
            return Enumerable.Range(0, this.Measurements.Height).Select(this.CreateRow);
        }

        private CellsRowParameterViewModel CreateRow(int index)
        {
            // Row index i spans positions Width*i to Width*(i+1)-1, so with Width 12, index 1
            // covers positions 12 to 23.
            var range = this.GetPositionRange(this.Measurements.Width * index, (this.Measurements.Width * (index + 1)) - 1);
            // The label is 1-based while the stored index stays 0-based.
            return new CellsRowParameterViewModel(index, string.Format("Row {0} ({1})", index + 1, range));
        }
    }
}
