/*
 * Builds a calculated qualification cell for each sample. The sample's positions are first split
 * into groups, and each group becomes a dictionary of variables keyed by reference id. Each
 * dictionary is then formatted by a rule-based formatter that is created once, on first use.
 * Values are read from processor matrices, looked up by each reference's matrix id and a resolved
 * container index. When a group holds several positions, a reference's values are reduced to an
 * average variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex;
using NormeRex.Analysis.CellEvaluation;
using NormeRex.Analysis.SampleTable;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;

namespace Generated
{
    internal class QualificationSampleColumn : ColumnBuilderBase<QualificationColumn>
    {
        private readonly string _defaultColumnName;

        /// <summary>
        /// Deferred until the first BuildCell call, so the evaluator and reference formatter are
        /// built only when a cell is actually produced.
        /// </summary>
        private readonly Lazy<IReportContentFormatter> _cellBuilder;
        private readonly ICellFactory CellFactory = new CellFactory();

        public QualificationSampleColumn(
            ColumnBuilderContext context,
            QualificationColumn column,
            int containerIndex)
            : base(context, column, containerIndex)
        {
            _defaultColumnName = "Qualification";
            _cellBuilder = new Lazy<IReportContentFormatter>(CreateEvaluator);
        }

        protected override string DefaultColumnName
        {
            get { return _defaultColumnName; }
        }

        protected virtual IReportContentFormatter CreateEvaluator()
        {
            var referenceFormatter = new ReferenceFormatter(GeneratorContext.GetMatrices(), Column.References);

            // The evaluator is scoped to this builder's own container, even when individual
            // references read values from other containers.
            var evaluator = GeneratorContext.AnalysisContext.GetEvaluator().ForContainer(ZContainerIndex);
            var ruleFactory = new ErrorRuleFactory(Column.SampleReportLabel, referenceFormatter);

            return new RuleReportFormatter(evaluator, ruleFactory);
        }

        public override CellProperties BuildCell(ISampleReference sample)
        {
            // Produces one formatted entry per position group: a single entry for Average, or one
            // per position for EachSamplePosition.
            var content = GetContent(sample)
                .Select(c => _cellBuilder.Value.FormatContent(c)).ToArray();

            return CellProperties.GetCalculated(CellFactory.Create(content));
        }

        private IEnumerable<VariableDictionary> GetContent(ISampleReference sample)
        {
            foreach (IPositionReference[] positions in GetPositionGroups(sample))
            {
                IEnumerable<VariableBinding> variables = GetVariables(positions);
                yield return new VariableDictionary(variables);
            }
        }

        private IEnumerable<VariableBinding> GetVariables(IPositionReference[] positions)
        {
            foreach (QualificationColumnReference reference in Column.References)
            {
                ISampleValues values = GetSampleValues(positions, reference);
                // A reference with no values is left out of the dictionary, so no binding exists
                // for its id.
                if (!values.Any())
                    continue;

                // For example, a three-position group binds the average variable, while a
                // one-position group binds that position's own variable.
                var variable = values.Count > 1
                    ? values.GetAverageVar()
                    : values.First().GetVariable();
                yield return new VariableBinding(reference.Id, variable);
            }
        }

        private ISampleValues GetSampleValues(IPositionReference[] positions, QualificationColumnReference reference)
        {
            return new PositionValueList(positions.Select(position => GetPositionValue(position, reference)), double.NaN);
        }

        private PositionValue GetPositionValue(IPositionReference position, QualificationColumnReference reference)
        {
            return PositionValue.FromPosition(((IMatrix)GetReferenceMatrix(position,
                reference))[position.ZPositionIndex]);
        }

        private IMatrix<double> GetReferenceMatrix(IPositionReference position, QualificationColumnReference reference)
        {
            var containerIndex = GetContainerIndex(position, reference);
            return GetProcessorMatrix(reference.MatrixId, containerIndex);
        }

        private int GetContainerIndex(IPositionReference position, QualificationColumnReference reference)
        {
            // A reference's own container is used only when plex containers are enabled and the
            // reference specifies one. The stored number is one-based, so container 2 becomes
            // index 1.
            int? referenceContainer = GeneratorContext.GetUsePlexContainers()
                ? reference.ContainerSpecified ? (int?)reference.Container - 1 : null
                : null;

            // Otherwise the position's container is used, then this column's container.
            return referenceContainer ?? (position.ZContainerIndex ?? ZContainerIndex);
        }

        IEnumerable<IPositionReference[]> GetPositionGroups(ISampleReference sample)
        {
            switch (Column.Evaluate)
            {
                case QualificationTargetType.Average:
                    // With Average, all positions of the sample form a single group.
                    return GetPositions(sample).ToArray().AsArray();
                case QualificationTargetType.EachSamplePosition:
                    // With EachSamplePosition, every position becomes its own one-element group.
                    return GetPositions(sample).Select(position => position.AsArray());
                default:
                    // Any other Evaluate value throws here.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
