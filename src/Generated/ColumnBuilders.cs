/*
 * Two column builders each turn one sample reference into a predefined report cell for a sample
 * table. The position builder lists each position of the sample as text, either a one-based number
 * or a layout position id. It adds a one-based plate number to each entry only when the positions
 * span more than one container. The parameter builder formats the sample's parameter with a
 * numerical format resolved once at construction and colours the row through the column's optional
 * background strategy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms; 
using NormeRex.Data;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NumericalFormatting = NormeRex.Data.Xml.NumericalFormatting;
using NormeRex.PlugIns;
using NormeRex.Analysis.CellEvaluation;
using NormeRex.Analysis.SampleTable;

namespace Generated
{
    using Cell = NormeRex.Data.Report.Cell;
    
    class PositionSampleColumn : ColumnBuilderBase<PositionColumn>
    {
        public PositionSampleColumn( ColumnBuilderContext context,
            PositionColumn column,
            int zPositionIndex )
            : base( context, column, zPositionIndex )
        {
        }

        /// <summary>
        /// Column-type columns hold plain numbers; any other type, Reference included, gets the
        /// plural heading.
        /// </summary>
        protected override string DefaultColumnName
        {
            get { return this.Column.Type == PositionColumnType.Column
                         ? "Number" : "Positions"; }
        }

        public override CellProperties BuildCell( ISampleReference sample )
        {
            if ( sample == null )
                throw new ArgumentNullException( "sample" );

            IEnumerable<string> cellTexts = GetCellTexts( sample );
            return CellProperties.GetPredefined( new Cell (cellTexts ));
        }

        IEnumerable<string> GetCellTexts( ISampleReference sample )
        {
            // Materialised because the positions are walked twice, once to count distinct
            // containers and once to build texts; the returned texts stay lazy until the caller
            // enumerates them.
            List<IPositionReference> positions = GetPositions( sample ).ToList();

            // Plate suffixes appear only when more than one distinct container index occurs; with
            // zero or one, an empty sample included, the plain text is used. Example: containers
            // 0, 0, 1 give two distinct values, so a Column-type position 4 in container 1 reads
            // "5 [Plate 2]".
            var containerBuilder =
                positions.Select( p => p.ZContainerIndex ).Distinct().Count() > 1
                    ? (Func<IPositionReference, string>)vgetData_PlateAndPosition
                    : vpositionPositionString;
            return positions.Select( containerBuilder );
        }

        string vgetData_PlateAndPosition( IPositionReference position ) {
            var zContainerIndex = this.getData_PlateIndex( position.ZContainerIndex );
            var containerInfo = string.Format(
                " [Plate {0}]", zContainerIndex
            );
            return vpositionPositionString( position ) + containerInfo;
        }

        string vpositionPositionString( IPositionReference position )
        {
            return vpositionString( position.ZPositionIndex );
        }

        /// <summary>
        /// Turns the zero-based container index into a one-based plate number, using this builder's
        /// own container index when the position has none.
        /// </summary>
        int getData_PlateIndex(
            int? zContainerIndex
        ) {
            return (zContainerIndex ?? ZContainerIndex) + 1;
        }

        string vpositionString( int zPositionIndex )
        {
            // Any column type other than these two falls through to the exception below.
            switch ( Column.Type )
            {
                case PositionColumnType.Reference:
                    return GeneratorContext.GetLayout().GetPositionId( zPositionIndex );

                case PositionColumnType.Column:
                    return string.Format( "{0}", zPositionIndex + 1 );
            }
             

            throw new NotSupportedException (
                string.Format( "The column type `{0}` is not supported.", Column.Type )
            );
        }
    }

    class ParameterSampleColumn : ColumnBuilderBase<ParameterColumn>
    {
        private readonly NumericalFormatting formatting;
        /// <summary>
        /// Looks up the matrix named by the column's formatting matrix id; when no such matrix
        /// exists the formatting is null and is passed to the formatter as is.
        /// </summary>
        private NumericalFormatting getFormatting()
        {
            var standardArea = Column.NumericalFormattingMatrixId;

            return GeneratorContext.GetMatrices().Contains( standardArea )
                ? GeneratorContext.GetMatrices()[standardArea].NumericalFormatting.Convert()
                : null;   
        }

        public ParameterSampleColumn(
            ColumnBuilderContext context,
            ParameterColumn column,
            int zPositionIndex
        ) : base( context, column, zPositionIndex )
        {
            // Resolved once, after the base constructor has run, so every cell of this column
            // shares one formatting.
            formatting = getFormatting();
        }

        protected override string DefaultColumnName
        {
            get { return ""; }
        }

        NumericalFormatting Formatting
        {
            get { return this.formatting; }
        }

        public override CellProperties BuildCell( ISampleReference sample )
        {
            if ( sample == null )
                throw new ArgumentNullException( "sample" );

            var x = new Cell(
                DoubleFormatting.Format( sample.Parameter, Formatting, CultureHolder.Culture ),
                false,
                null,
                StringHolder.Value
            )
            {
                RowBackgroundColor =  getRowBackGroundColor( sample )
            };

            return CellProperties.GetPredefined( x );
        }

        string getRowBackGroundColor( ISampleReference sample ) {

            var provider = Column.RowBackgroundStrategy;
            // With no background strategy the colour is null; otherwise the strategy decides from
            // the sample and GetSampleValues.
            return provider?.GetRowBackground( sample, GetSampleValues );
        }
    }
}
