/*
 * Serves as the shared base for sample table column builders. It holds the builder context, the
 * typed column and a container index, and supplies helpers that subclasses combine in BuildCell.
 * For a sample, GetPositions picks the positions, and GetSampleValues turns each one into a value
 * through GetPositionValue. GetProcessorMatrix and GetMatrixFacade look data up in the generator
 * context. Both lookups throw on failure, and an unknown matrix id is also written to the
 * calculation log.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NormeRex.Analysis.SampleTable;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace Generated
{
    internal abstract class ColumnBuilderBase<T> : IColumnBuilder where T : SampleTableColumnBase
    {
        private readonly ColumnBuilderContext builderContext;

        private readonly T column;

        private readonly int zContainerIndex;

        protected ColumnBuilderBase(ColumnBuilderContext context, T column, int zContainerIndex)
        {
            this.builderContext = context ?? throw new ArgumentNullException(nameof(context));
            this.column = column ?? throw new ArgumentNullException(nameof(column));
            this.zContainerIndex = zContainerIndex;
        }

        protected ColumnBuilderContext BuilderContext => this.builderContext;

        protected IGeneratorContext GeneratorContext => this.BuilderContext.GeneratorContext;

        protected string ReportItemId => this.BuilderContext.ReportItemId;

        protected abstract string DefaultColumnName { get; }

        protected T Column => this.column;

        protected int ZContainerIndex => this.zContainerIndex;

        public virtual NormeRex.Data.Report.SampleTableData.Header GetHeader()
        {
            // A null or empty Name both fall back to the subclass default, so a blank configured
            // name never gives an empty header.
            var columnName = string.IsNullOrEmpty(this.Column.Name) ? this.DefaultColumnName : this.Column.Name;

            return new NormeRex.Data.Report.SampleTableData.Header { HeaderName = columnName };
        }

        /// <summary>
        /// Build an instance of <see cref="CellProperties"/> for the given position.
        /// </summary>
        /// <param name="sample">The sample to use for data lookup.</param>
        /// <returns>A <see cref="CellProperties"/> instance.</returns>
        public abstract CellProperties BuildCell(ISampleReference sample);

        protected IEnumerable<IPositionReference> GetPositions(ISampleReference sample)
        {
            // Explicit positions on the sample win. Only when they are null are the layout
            // positions for this builder's container and the sample's Sample used, each wrapped
            // with a null second argument.
            return sample.Positions ?? this.GeneratorContext.GetLayout().Positions(this.ZContainerIndex, sample.Sample).Select(position => (IPositionReference)new PositionReference(position, null));
        }

        protected ISampleValues GetSampleValues(ISampleReference sample, string? parameter)
        {
            // ToList evaluates every position here, so a missing matrix throws inside this call.
            // The list is tagged with the sample's own Parameter, not the parameter used for
            // lookup.
            var values = this.GetPositions(sample).Select(position => this.GetPositionValue(position, parameter)).ToList();
            return new PositionValueList(values, sample.Parameter);
        }

        private PositionValue GetPositionValue(IPositionReference position, string? parameter)
        {
            var fixedValue = position.GetFixedValue(parameter);

            // A fixed value on the position takes precedence and skips the matrix lookup entirely.
            if (fixedValue.HasValue)
            {
                return PositionValue.FromFixedValue(fixedValue.Value);
            }

            // A null ZContainerIndex on the position falls back to this builder's index inside
            // GetProcessorMatrix. The matrix is then indexed by the position's ZPositionIndex.
            return PositionValue.FromPosition(this.GetProcessorMatrix(parameter, position.ZContainerIndex)[position.ZPositionIndex]);
        }

        protected IMatrix<double> GetProcessorMatrix(string? parameter, int? containerIndex)
        {
            var index = containerIndex ?? this.ZContainerIndex;
            var matrix = this.GeneratorContext.GetProcessorData().GetMatrix(parameter, index);

            if (matrix is null)
            {
                throw new Exception("Endpoint matrix was expected for " + parameter + ".");
            }

            return matrix;
        }

        protected IMatrixFacade GetMatrixFacade(MatrixColumn column)
        {
            // Contains is checked first, so an unknown id goes to the logged configuration error
            // below instead of to the indexer.
            if (this.GeneratorContext.GetMatrices().Contains(column.MatrixId))
            {
                return this.GeneratorContext.GetMatrices()[column.MatrixId];
            }

            var message = this.GetIncorrectMatrixConfigurationMessage(column);

            // The message is logged at error level before throwing, so it reaches the calculation
            // log even if a caller catches the exception.
            this.GeneratorContext.Logger.Write(message, CalculationLogLevel.Error);

            throw new InvalidConfigurationException(message);
        }

        private string GetIncorrectMatrixConfigurationMessage(MatrixColumn column)
        {
            // Example: Name "Yield" and MatrixId 7 give "matrix column Yield matrix id 7". An
            // empty name gives "matrix column matrix id 7" with no doubled space.
            var name = string.IsNullOrEmpty(column.Name) ? string.Empty : " " + column.Name;

            return $"The specified matrix column{name} matrix id {column.MatrixId} is not correct. Please review the report item configuration and then try again.";
        }
    }
}
