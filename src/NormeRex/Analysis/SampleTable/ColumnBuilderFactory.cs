using System;
using System.Collections.Generic;

using Generated;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Analysis.SampleTable
{
    /// <summary>
    /// Provides instances of the column processor for the relevant column type.
    /// </summary>
    public class ColumnBuilderFactory : IColumnBuilderFactory
    {
        private readonly ColumnBuilderContext builderContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnBuilderFactory"/> class.
        /// </summary>
        /// <param name="context">Provides access to the generated output.</param>
        /// <param name="reportContent">Provides access to content from the report sections.</param>
        /// <param name="logger">Provides a mechanism for logging calculation details.</param>
        /// <param name="reportItemId">Identifies the report item for which the factory will be used.</param>
        public ColumnBuilderFactory(IGeneratorContext context, IReadOnlyList<IReportContent> reportContent, ICalculationLoggerBase logger, string reportItemId)
        {
            // One shared context serves every builder this factory creates, so all columns of a
            // table log under the same report item.
            this.builderContext = new ColumnBuilderContext(context, reportContent, logger, reportItemId);
        }

        private ColumnBuilderContext Context => this.builderContext;

        /// <summary>
        /// Build an instance of the column processor for the specified column instance.
        /// </summary>
        /// <param name="column">A sample table column.</param>
        /// <param name="zContainerIndex">The acquisition container index, or zero-based zContainerIndex.</param>
        /// <returns>An instance of the column processor.</returns>
        public IColumnBuilder Build(SampleTableColumnBase column, int zContainerIndex)
        {
            if (column is SampleColumn sampleColumn)
            {
                return new SampleNameColumn(this.Context, sampleColumn, zContainerIndex);
            }

            if (column is PositionColumn positionColumn)
            {
                return new PositionSampleColumn(this.Context, positionColumn, zContainerIndex);
            }

            if (column is ParameterColumn parameterColumn)
            {
                return new ParameterSampleColumn(this.Context, parameterColumn, zContainerIndex);
            }

            // Function columns must be tested before plain matrix columns; if
            // MatrixFunctionColumnBase derives from MatrixColumn, reordering would send function
            // columns to the plain matrix builder.
            if (column is MatrixFunctionColumnBase functionColumn)
            {
                return new MatrixFunctionColumnBuilder(this.Context, functionColumn, zContainerIndex);
            }

            if (column is MatrixColumn matrixColumn)
            {
                return this.BuildMatrixColumn(matrixColumn, zContainerIndex);
            }

            if (column is QualificationColumn qualificationColumn)
            {
                return new QualificationSampleColumn(this.Context, qualificationColumn, zContainerIndex);
            }

            if (column is TransformContentColumn transformContentColumn)
            {
                return new TransformReportColumn(this.Context, transformContentColumn, zContainerIndex);
            }

            // This is here for forward compatibility. If new column types are added to the XML we should always
            // receive at least a generic SampleTableColumnBase type instance. However, that column type could easily
            // not be supported so we should throw a specific exception to differentiate this from a random error.
            throw new NotSupportedException("This column type is not supported.");
        }

        private MatrixSampleColumn BuildMatrixColumn(MatrixColumn column, int zContainerIndex)
        {
            // Each matrix column gets its own cell evaluator bound to that column's XY and scan
            // data.
            var cellEvaluator = new CellEvaluation.CellEvaluatorContext(this.Context.GeneratorContext, this.Context.Logger, column.XYData, column.ScanData);

            return new MatrixSampleColumn(this.Context, cellEvaluator, column, zContainerIndex);
        }
    }
}
