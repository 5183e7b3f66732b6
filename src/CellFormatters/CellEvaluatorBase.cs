/*
 * Abstract base that holds the context, matrix facade and container index every concrete evaluator
 * needs, and turns them into lookups against the generator context. Subclasses implement
 * FormatSample and FormatPosition. The protected helpers fetch the matrix data for the container,
 * build an evaluator scoped to container and matrix, list a sample's positions from the layout,
 * and reduce a cell to a single replicate. All fields are readonly and set once in the
 * constructor.
 */
namespace CellFormatters
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NormeRex.Analysis.CellEvaluation;
    using NormeRex.Data;
    using NormeRex.Data.Layout;
    using static NormeRex.Data.Layout.LayoutDetails;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Report;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.CalculationLogging;
    using NormeRex.PlugIns.Expressions;

    internal abstract class CellEvaluatorBase : ICellEvaluator
    {
        private readonly ICellEvaluatorContext context;
        private readonly IMatrixFacade matrix;
        private readonly Int32 zContainerIndex;
        public abstract Cell FormatSample(SampleInfo sampleInfo);
        public abstract NormeRex.Data.Report.Rep FormatPosition(Int32 zPositionIndex);
        /// <summary>
        /// A fixed formatting with Type All, built once per evaluator and kept apart from the
        /// matrix's own NumericalFormatting.
        /// </summary>
        private readonly MatrixNumericalFormatting thumbPlotFormatting = new MatrixNumericalFormatting { Type = MatrixNumericalFormattingType.All };

        protected CellEvaluatorBase(ICellEvaluatorContext context, IMatrixFacade matrix, Int32 zContainerIndex)
        {
            this.context = context ?? throw new ArgumentNullException("context");
            this.matrix = matrix ?? throw new ArgumentException("The specified matrix must not be null.");
            this.zContainerIndex = zContainerIndex;
        }

        protected MatrixNumericalFormatting ThumbPlotFormatting => this.thumbPlotFormatting;

        protected ICellEvaluatorContext Context => this.context;

        protected IMatrixFacade Matrix => this.matrix;

        protected Int32 ZContainerIndex => this.zContainerIndex;

        protected IGeneratorContext GeneratorContext => this.Context.GeneratorContext;

        protected ICalculationLoggerBase Logger => this.Context.Logger;

        /// <summary>
        /// The layout is fetched from the generator context on each access, not stored.
        /// </summary>
        protected NormeRex.Data.Layout.LayoutDetails.Layout Layout => this.Context.GeneratorContext.GetLayout();

        protected IAnalysisSaamService SaamService => this.GeneratorContext.SaamService;

        protected MatrixNumericalFormatting NumericalFormatting => this.Matrix.NumericalFormatting;

        /// <summary>
        /// Returns endpoint-like data for endpoints and numeric fields alike, because numeric
        /// fields are converted before they are returned.
        /// </summary>
        protected IMatrix GetMatrix()
        {
            if (this.Matrix.Type != MatrixType.Field)
            {
                // Non-field matrices are indexed by container first, then by the matrix's ZIndex.
                return this.GeneratorContext.GetContainers()[this.ZContainerIndex][this.Matrix.ZIndex];
            }
            // In plex mode every container index reads field container 0.
            var index = this.GeneratorContext.GetUsePlexContainers() ? 0 : this.ZContainerIndex;
            var subject = this.GeneratorContext.GetFieldContainers()[index][this.Matrix.ZIndex];
            if (this.Matrix.FieldType != MatrixFieldType.Numeric)
            {
                return subject;
            }
            return subject.ConvertNumericFieldToEndpoint();
        }

        protected IContextualEvaluator GetContextualEvaluator()
        {
            return this.GeneratorContext.AnalysisContext.GetEvaluator().ForContainer(this.ZContainerIndex).ForMatrix(this.Matrix.ZIndex, this.Matrix.FieldType);
        }

        protected IReadOnlyList<Int32> GetSamplePositions(SampleInfo sampleInfo)
        {
            // The layout is asked for the container index that matches the plate index, and the
            // positions are copied into a list.
            return this.Layout.Positions(this.Layout.GetContainerIndexByPlateIndex(this.ZContainerIndex), sampleInfo).ToList();
        }

        /// <summary>
        /// Prefers the first replicate that is neither struck out nor labeled, and falls back to
        /// the first replicate. For reps [struck, labeled, plain] it keeps plain; for [struck,
        /// struck] it keeps the first. The new cell copies only Reps, RowBackgroundColor and Type
        /// from the original.
        /// </summary>
        protected Cell PickRepresentative(Cell cell)
        {
            if (!cell.Reps.Any())
            {
                return cell;
            }
            var rep = (from candidate in cell.Reps
                       where !candidate.IsStrikeout && !candidate.IsLabeled
                       select candidate).FirstOrDefault() ?? cell.Reps.First();
            return new NormeRex.Data.Report.Cell { Reps = new List<NormeRex.Data.Report.Rep> { rep }, RowBackgroundColor = cell.RowBackgroundColor, Type = cell.Type };
        }
    }
}
