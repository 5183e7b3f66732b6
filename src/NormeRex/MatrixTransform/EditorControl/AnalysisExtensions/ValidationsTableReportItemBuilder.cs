/*
 * A new validations-table report runs the base initialization, then has Include switched on, so it
 * starts included regardless of what the base set.
 */
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.EditorControl.AnalysisExtensions
{
    internal class ValidationsTableReportItemBuilder : ReportItemBuilder<ValidationsTableReport>
    {
        public ValidationsTableReportItemBuilder(ReportItemConfiguration configuration) : base(configuration)
        {
        }

        protected override void InitState(ValidationsTableReport validationsTableReport)
        {
            base.InitState(validationsTableReport);

            validationsTableReport.Include = true;
        }
    }
}
