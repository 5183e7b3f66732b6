/*
 * Edits one CurveIndexEvaluation by tracking which curve, by its position in the supplied curve
 * list, is selected. The index is read from the evaluation on construction and written into a
 * fresh evaluation by CreateEvaluation, so edits stay in the view model until then.
 */
using NormeRex.PlugIns.PropertyGrid;
using System.Collections.Generic;

namespace EvaluationViewModels
{
    class CurveSelectionViewModel : CurveEvaluationViewModelBase<CurveIndexEvaluation>
    {
        private readonly IList<ISelectableBase> _curves;
        private int _selectedCurveIndex;

        internal CurveSelectionViewModel(CurveIndexEvaluation evaluation, IEvaluationContext evaluationContext,
            IList<ISelectableBase> curves)
            : base(evaluation, evaluationContext)
        {
            _curves = curves;
            SelectedCurveIndex = evaluation.CurveIndex;
        }

        public IList<ISelectableBase> Curves => _curves;

        public int SelectedCurveIndex
        {
            get => _selectedCurveIndex;
            set
            {
                _selectedCurveIndex = value;
                // Notification is raised on every set, even when the value is unchanged.
                RaisePropertyChanged(nameof(SelectedCurveIndex));
            }
        }

        public override CurveIndexEvaluation CreateEvaluation()
        {
            var evaluation = base.CreateEvaluation();
            evaluation.CurveIndex = SelectedCurveIndex;
            return evaluation;
        }
    }
}
