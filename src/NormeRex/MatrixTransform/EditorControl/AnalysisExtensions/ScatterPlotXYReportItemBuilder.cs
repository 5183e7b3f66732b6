/*
 * After the base defaults, a new XY scatter plot points both axes at the inherited
 * DefaultEndpointMatrix, so X and Y start on the same matrix.
 */
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.EditorControl.AnalysisExtensions
{
    internal class ScatterPlotXYReportItemBuilder : ReportItemBuilder<ScatterPlotXYReport>
    {
        public ScatterPlotXYReportItemBuilder(ReportItemConfiguration configuration) : base(configuration)
        {
        }

        protected override void InitState(ScatterPlotXYReport scatterPlotXYReport)
        {
            base.InitState(scatterPlotXYReport);

            scatterPlotXYReport.XMatrixId = scatterPlotXYReport.YMatrixId = DefaultEndpointMatrix;
        }
    }
}
