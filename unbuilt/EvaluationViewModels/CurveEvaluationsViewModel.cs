/*
 * Supplies the collection editor for CurveEvaluation items, wrapping each in a
 * CurveEvaluationViewModel that shares the collection's evaluation context.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns.PropertyGrid;

namespace EvaluationViewModels
{
    class CurveEvaluationsViewModel : EvaluationCollectionViewModelBase<CurveEvaluation, CurveEvaluationViewModel>
    {
        public CurveEvaluationsViewModel(IEvaluationContext evaluationContext)
            : base(evaluationContext)
        { }

        protected override CurveEvaluationViewModel WrapEvaluation(CurveEvaluation evaluation)
        {
            return new CurveEvaluationViewModel(evaluation, EvaluationContext);
        }

        protected override CurveEvaluation CreateDefaultEvaluation()
        {
            var evaluation = base.CreateDefaultEvaluation();
            // Evaluations created through the add command start unplotted; loaded evaluations keep
            // their stored Plot value.
            evaluation.Plot = false;
            return evaluation;
        }
    }
}
