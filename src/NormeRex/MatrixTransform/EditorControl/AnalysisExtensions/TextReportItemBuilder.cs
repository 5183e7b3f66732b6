/*
 * A new text report runs the base initialization, then its text is set to an empty string,
 * overriding anything the base set.
 */
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.EditorControl.AnalysisExtensions
{
    internal class TextReportItemBuilder : ReportItemBuilder<TextReport>
    {
        public TextReportItemBuilder(ReportItemConfiguration configuration) : base(configuration)
        {
        }

        protected override void InitState(TextReport textReport)
        {
            base.InitState(textReport);

            textReport.Text = string.Empty;
        }
    }
}
