/*
 * Starts a sample-table report with custom columns after the base defaults: a sample column, then
 * a position column whose type is Column in cross-tab mode and Reference in every other mode.
 */
using System;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.EditorControl.AnalysisExtensions
{
    internal class SampleTableCustomColumnsReportItemBuilder : ReportItemBuilder<SampleTableCustomColumnsReport>
    {
        public SampleTableCustomColumnsReportItemBuilder(ReportItemConfiguration configuration) : base(configuration)
        {
        }

        protected override void InitState(SampleTableCustomColumnsReport report)
        {
            base.InitState(report);

            report.Items = new SampleTableColumnBase[]
            {
                new SampleColumn(),
                new PositionColumn
                {
                    Type = Mode == assayLayoutsType.CrossTab ? PositionColumnType.Column : PositionColumnType.Reference
                }
            };
        }
    }
}
