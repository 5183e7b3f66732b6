/*
 * A new script report runs the base initialization, then its code is set to an empty string,
 * overriding anything the base set.
 */
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.EditorControl.AnalysisExtensions
{
    internal class ScriptReportItemBuilder : ReportItemBuilder<ScriptReport>
    {
        public ScriptReportItemBuilder(ReportItemConfiguration configuration) : base(configuration)
        {
        }

        protected override void InitState(ScriptReport scriptReport)
        {
            base.InitState(scriptReport);

            scriptReport.Code = string.Empty;
        }
    }
}
