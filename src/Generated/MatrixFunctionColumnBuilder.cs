/*
 * Builds calculated cells by applying the column's function to the values of the matrix named by
 * its MatrixId, then formatting each result as a Rep. The matrix facade is resolved once in the
 * constructor, which also fixes the default header name. Each value then goes through CreateRep,
 * which tries a normal value, then the column's flag label, then a fallback.
 */
using System.Collections.Generic;
using System.Linq;

using NormeRex.Analysis.SampleTable;
using NormeRex.Data;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NumericalFormatting = NormeRex.Data.Xml.NumericalFormatting;
using NormeRex.PlugIns;

namespace Generated
{
    internal class MatrixFunctionColumnBuilder : ColumnBuilderBase<NormeRex.Analysis.SampleTable.MatrixFunctionColumnBase>
    {
        private readonly string matrixName;

        private readonly IMatrixFacade matrix;

        public MatrixFunctionColumnBuilder(ColumnBuilderContext context, NormeRex.Analysis.SampleTable.MatrixFunctionColumnBase column, int zContainerIndex) : base(context, column, zContainerIndex)
        {
            // The facade is resolved eagerly, so a wrong MatrixId throws when the builder is
            // constructed, not per cell.
            this.matrix = this.GetMatrixFacade(column);
            this.matrixName = this.Matrix.Name;
        }

        protected override string DefaultColumnName => this.matrixName;

        private IMatrixFacade Matrix => this.matrix;

        public override CellProperties BuildCell(ISampleReference sample)
        {
            if (sample == null)
            {
                throw new System.ArgumentNullException(nameof(sample));
            }

            // The MatrixId is also the parameter under which fixed values and processor matrices
            // are looked up.
            var sampleValues = this.GetSampleValues(sample, this.Column.MatrixId);

            IEnumerable<Rep> reps = this.Column.Func(sampleValues).Select(this.CreateRep);

            var cellProperties = CellProperties.GetCalculated(new Cell { Reps = reps.ToList() });

            return cellProperties;
        }

        private Rep CreateRep(IPositionValue positionValue)
        {
            // Example: a flagged value 2.5 with FlagLabel "NA" gives "NA" with false. With no
            // label it gives the formatted 2.5 with true, and a NaN gives "Flagged" with true.
            return this.TryCreateRep(positionValue) ?? this.TryCreateFlaggedRep() ?? this.CreateFallbackRep(positionValue);
        }

        private Rep? TryCreateRep(IPositionValue positionValue)
        {
            if (!positionValue.IsFlagged && !double.IsNaN(positionValue.Value))
            {
                var valueString = DoubleFormatting.Format(positionValue.Value, this.GetNumericalFormatting(), CultureHolder.Culture);
                return new Rep(valueString, false);
            }

            return null;
        }

        private Rep? TryCreateFlaggedRep()
        {
            if (this.Column.FlagLabel != null)
            {
                return new Rep(this.Column.FlagLabel, false);
            }

            return null;
        }

        private Rep CreateFallbackRep(IPositionValue positionValue)
        {
            return new Rep(double.IsNaN(positionValue.Value) ? "Flagged" : DoubleFormatting.Format(positionValue.Value, this.GetNumericalFormatting(), CultureHolder.Culture), true);
        }

        private NumericalFormatting GetNumericalFormatting()
        {
            // A column-level Formatting overrides the matrix's own numerical formatting.
            return this.Column.Formatting ?? this.Matrix.NumericalFormatting.Convert();
        }
    }
}
