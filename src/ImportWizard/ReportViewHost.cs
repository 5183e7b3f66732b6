/*
 * Fixes the generic tab type to a report view control and passes title and control unchanged to
 * the base constructor.
 */
namespace ImportWizard {
    internal class ReportViewHost : ControlTabViewModel<NormeRex.Desktop.Analysis.Views.ReportViewControl> {
        public ReportViewHost(string title, NormeRex.Desktop.Analysis.Views.ReportViewControl control) : base(title, control) {
        }
    }
}
