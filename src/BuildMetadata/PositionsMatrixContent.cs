/*
 * Builds one position parameter for each well when constructed and holds them in a fixed array,
 * which serves as both the editable parameter list and the source for export. The well count comes
 * from the measurements passed to the base class, and each entry's label comes from the base
 * class's position id for that index.
 */
namespace BuildMetadata
{
    using System.Linq;

    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Wizard.Steps;

    /// <summary>
    /// Stores and exports the measurements of cells belonging to positions
    /// </summary>
    /// <seealso cref="NormeRex.Desktop.Wizard.Steps.MatrixContentViewModel"/>
    /// <seealso cref="NormeRex.Data.Xml.PositionCellsReference" />
    internal class PositionsMatrixContent : MatrixContentViewModel
    {
        /// <summary>
        /// Filled once in the constructor; nothing in this class adds or removes entries
        /// afterwards.
        /// </summary>
        private readonly CellsPositionParameterViewModel[] positions;

        public PositionsMatrixContent(SupportedMeasurements measurements)
            : base(measurements)
        {
            // ToArray runs the lazy query once, so later reads of Parameters and Export see the
            // same view model instances.
            this.positions = this.CreatePositions().ToArray();
        }

        private CellsPositionParameterViewModel[] Positions
        {
            get
            {
                return this.positions;
            }
        }

        /// <inheritdoc />
        public override System.Collections.Generic.IReadOnlyCollection<CellsParameterViewModel> Parameters
        {
            get
            {
                return this.Positions;
            }
        }

        /// <summary>
        /// Export the position parameters to a <see cref="MatrixReferencesBase"/>
        /// </summary>
        /// <returns>A position matrix reference</returns>
        public override MatrixReferencesBase Export()
        {
            // Each position is exported in index order into the references object.
            return new PositionsMatrixReferences() { Positions = this.Positions.Select(i => i.Export()).ToArray() };
        }

        private System.Collections.Generic.IEnumerable<CellsPositionParameterViewModel> CreatePositions()
        {
            // If GetNumWells returns 3, this yields positions with indices 0, 1 and 2, each
            // labelled by GetPositionId.
            return System.Linq.Enumerable.Range(0, this.Measurements.GetNumWells()).Select(i => new CellsPositionParameterViewModel(i, this.GetPositionId(i)));
        }
   }
}
