/*
 * Builds the report column for one matrix in one container of a sample table. The constructor
 * resolves the matrix facade and its title once. GetHeader adds colour scales, a text-format flag
 * and, where enabled, conditional formatting to the base header. BuildCell asks the evaluator
 * context for this matrix and container's cell evaluator to format each sample. Raw matrices yield
 * raw cells carrying an unprinted flag, and other matrices yield calculated cells.
 */
using System;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.Analysis.CellEvaluation;
using NormeRex.Analysis.SampleTable;

namespace Generated
{
    using Cell = NormeRex.Data.Report.Cell;

    class MatrixSampleColumn : ContainerColumnBuilderBase<MatrixColumn>
    {
        readonly string defaultColumnName;
        readonly IMatrixFacade matrix;

        public MatrixSampleColumn(
            ColumnBuilderContext context,
            ICellEvaluatorContext cellEvaluatorContext,
            MatrixColumn column,
            int zPositionIndex
        )
            : base( context, column, zPositionIndex )
        {
            // The evaluator context is required because BuildCell formats every sample through it.
            if ( cellEvaluatorContext == null )
                throw new ArgumentNullException( "cellEvaluatorContext" );

            EvaluatorContext = cellEvaluatorContext;
            matrix = GetMatrixFacade( column );
            // Must follow the facade lookup above, since Matrix reads that field.
            defaultColumnName = Matrix.GetTitle( ZContainerIndex );
        }

        protected override string DefaultColumnName
        {
            get { return defaultColumnName; }
        }

        IMatrixFacade Matrix
        {
            get { return matrix; }
        }

        ICellEvaluatorContext EvaluatorContext { get; }

        public override SampleTableData.Header GetHeader()
        {
            var header = base.GetHeader();
            // Falls back to the type's default value when the settings have no report contents or
            // no colour scales.
            header.ColorScales = Matrix.GetSettings().ReportContents?.ColourScales ?? default( MatrixTransformColourScale );
            // Cells are formatted as text only for look-up-table matrices whose field type is hit
            // caller.
            header.FormatAsText = Matrix.Type == MatrixType.LookUpTable &&
                                  Matrix.FieldType == MatrixFieldType.HitCaller;
            header.ConditionalFormatting = getConditionalFormatting();
            return header;
        }

        public override CellProperties BuildCell( ISampleReference sample )
        {
            if ( sample == null )
                throw new ArgumentNullException( "sample" );

            Cell cell = EvaluatorContext.GetCellEvaluator( Matrix, ZContainerIndex ).FormatSample( sample.Sample );

            // Raw matrices also report whether the cell is unprinted; calculated matrices pass the
            // cell on without that check.
            return Matrix.IsRaw
                ? CellProperties.GetRaw( cell, isUnprintedCell( cell ) )
                : CellProperties.GetCalculated( cell );
        }

        /// <summary>
        /// True when every rep is struck out and reads "NaN". Because All is true on an empty
        /// sequence, a cell with no reps also counts as unprinted.
        /// </summary>
        static bool isUnprintedCell( Cell cell )
        {
            return cell.Reps
                .All( rep => rep.IsStrikeout && StringEqualityComparer.AreEqual( rep.Value, "NaN" ) );
        }

        MatrixConditionalFormatting getConditionalFormatting()
        {
            MatrixReportContents reportContents = Matrix.GetSettings().ReportContents;
            // Conditional formatting is produced only when the report contents enable it and more
            // than one sample remains to compare; otherwise the header gets null.
            if ( !hasConditionalFormatting( reportContents ) || !hasMultipleSamples() )
                return null;

            return getConditionalFormatting( reportContents );
        }

        bool hasConditionalFormatting( MatrixReportContents reportContents )
        {
            return reportContents != null && reportContents.ConditionalFormattingSpecified &&
                   reportContents.ConditionalFormatting != ConditionalFormattingType.None;
        }

        bool hasMultipleSamples()
        {
            IMatrix matrixData = GeneratorContext.GetProcessorData().GetMatrix( Matrix, ZContainerIndex );
            // Counts only unflagged entries of this matrix's data for this container. Example:
            // three entries with two flagged leave one, so no conditional formatting is produced.
            return matrixData.AsEnumerable().Count( p => !p.IsFlagged ) > 1;
        }

        MatrixConditionalFormatting getConditionalFormatting( MatrixReportContents reportContents )
        {
            // DataBar stays a data bar and any other type becomes a colour scale; a border other
            // than None becomes Solid; a fill other than Gradient becomes Solid. Colours,
            // specified flags, minimum and maximum are copied unchanged.
            var conditionalFormatting = new MatrixConditionalFormatting
            {
                ConditionalFormattingSpecified = reportContents.ConditionalFormattingSpecified,
                ConditionalFormatting = reportContents.ConditionalFormatting == ConditionalFormattingType.DataBar
                    ? ConditionalFormatting.DataBar
                    : ConditionalFormatting.ColourScale,
                ConditionalFormattingDataBarBorder =
                    reportContents.ConditionalFormattingDataBarBorder == ConditionalFormattingDataBarBorder.None
                        ? ConditionalFormattingDataBarBorder.None
                        : ConditionalFormattingDataBarBorder.Solid,
                ConditionalFormattingDataBarBorderColour =
                    reportContents.ConditionalFormattingDataBarBorderColour,
                ConditionalFormattingDataBarBorderSpecified =
                    reportContents.ConditionalFormattingDataBarBorderSpecified,
                ConditionalFormattingDataBarFill =
                    reportContents.ConditionalFormattingDataBarFill == ConditionalFormattingDataBarFill.Gradient
                        ? ConditionalFormattingDataBarFill.Gradient
                        : ConditionalFormattingDataBarFill.Solid,
                ConditionalFormattingDataBarFillColour =
                    reportContents.ConditionalFormattingDataBarFillColour,
                ConditionalFormattingDataBarFillSpecified =
                    reportContents.ConditionalFormattingDataBarFillSpecified,
                ConditionalFormattingDataBarMax =
                    reportContents.ConditionalFormattingDataBarMax,
                ConditionalFormattingDataBarMin =
                    reportContents.ConditionalFormattingDataBarMin,
            };
            return conditionalFormatting;
        }
    }
}
