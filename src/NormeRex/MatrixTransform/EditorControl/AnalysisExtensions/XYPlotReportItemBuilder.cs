/*
 * After the base initialization, a new XY plot report points at the inherited DefaultXYMatrix and
 * starts with an empty positions string.
 */
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.EditorControl.AnalysisExtensions
{
    internal class XYPlotReportItemBuilder : ReportItemBuilder<XYPlotReport>
    {
        public XYPlotReportItemBuilder(ReportItemConfiguration configuration) : base(configuration)
        {
        }

        protected override void InitState(XYPlotReport xyPlotReport)
        {
            base.InitState(xyPlotReport);

            xyPlotReport.MatrixId  = DefaultXYMatrix;
            xyPlotReport.Positions = string.Empty;
        }
    }
}
