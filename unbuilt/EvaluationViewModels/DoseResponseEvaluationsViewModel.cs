/*
 * Manages the collection of dose-response curve settings evaluations, wrapping each in a
 * DoseResponseSettingsViewModel bound to the shared evaluation context; new evaluations use the
 * base defaults unchanged.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns.PropertyGrid;

namespace EvaluationViewModels
{
    class DoseResponseEvaluationsViewModel : EvaluationCollectionViewModelBase<DoseResponseCurvesSettingsEvaluation, DoseResponseSettingsViewModel>
    {
        public DoseResponseEvaluationsViewModel(IEvaluationContext evaluationContext)
            : base(evaluationContext)
        { }

        protected override DoseResponseSettingsViewModel WrapEvaluation(DoseResponseCurvesSettingsEvaluation evaluation)
        {
            return new DoseResponseSettingsViewModel(evaluation, EvaluationContext);
        }
    }
}
