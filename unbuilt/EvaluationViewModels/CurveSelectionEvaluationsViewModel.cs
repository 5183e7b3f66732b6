/*
 * Manages a list of CurveIndexEvaluation editors whose curve choices come from one shared list of
 * selectable curves. SetCurves has to run before evaluations are loaded or added, because
 * WrapEvaluation hands the stored list to each new CurveSelectionViewModel.
 */
using NormeRex.PlugIns.PropertyGrid;
using System.Collections.Generic;
using System.Linq;

namespace EvaluationViewModels
{
    class CurveSelectionEvaluationsViewModel : EvaluationCollectionViewModelBase<CurveIndexEvaluation, CurveSelectionViewModel>
    {
        private IList<ISelectableBase> _curves;

        public CurveSelectionEvaluationsViewModel(IEvaluationContext evaluationContext)
            : base(evaluationContext)
        { }

        public void SetCurves(IEnumerable<ISelectableBase> curves)
        {
            // ToArray takes a snapshot, so later changes to the source sequence do not reach the
            // editors.
            _curves = curves.ToArray();
        }

        protected override CurveIndexEvaluation CreateDefaultEvaluation()
        {
            var evaluation = base.CreateDefaultEvaluation();
            evaluation.Plot = true;
            return evaluation;
        }

        protected override CurveSelectionViewModel WrapEvaluation(CurveIndexEvaluation evaluation)
        {
            return new CurveSelectionViewModel(evaluation, EvaluationContext, _curves);
        }
    }
}
