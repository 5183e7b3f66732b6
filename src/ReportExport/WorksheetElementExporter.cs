/*
 * Picks a writer for one report element by its runtime kind and has it write that element onto the
 * worksheet. The worksheet and layout state are fixed at construction. Each Export call creates a
 * fresh writer and passes all three to WriteElement.
 */
using System;
using System.Xml.Serialization;
using Aspose.Cells;
using NormeRex.Data.Xml;

namespace ReportExport
{
    internal class WorksheetElementExporter
    {
        private readonly Worksheet m_worksheet;
        /// <summary>
        /// This same layout state instance is passed to every writer this exporter creates.
        /// </summary>
        private readonly SheetLayoutState m_exportContext;

        public WorksheetElementExporter(Worksheet worksheet, SheetLayoutState exportContext)
        {
            if (worksheet == null)
                throw new ArgumentNullException("worksheet");
            if (exportContext == null)
                throw new ArgumentNullException("exportContext");

            m_worksheet = worksheet;
            m_exportContext = exportContext;
        }

        private static TRenderer CreateRenderer<TRenderer>() where TRenderer : ReportElementWriter
        {
            // Creates a new writer on each call, so no writer instance is shared between elements.
            return Activator.CreateInstance<TRenderer>();
        }

        /// <summary>
        /// Checks run in order and the first match wins. A chart whose type is neither Column nor
        /// Doughnut falls through to the later checks, and reaches the exception if none match.
        /// </summary>
        private static ReportElementWriter GetRenderer(BaseReportElement reportElement)
        {
            if (null != GroupTableCaster.AsGroupTable(reportElement))
                return CreateRenderer<TableExporter>();
            if (null != ReportChartCaster.AsReportChart(reportElement))
            {
                var chart = ReportChartCastHelper.CastToReportChart(reportElement);
                if (chart.Type == ReportChartType.Column)
                    return CreateRenderer<ChartSeriesWriter>();
                if (chart.Type == ReportChartType.Doughnut)
                    return CreateRenderer<ChartSeriesWriter2>();
            }
            if (null != ReportHyperlinkCaster.AsReportHyperlink(reportElement))
                return CreateRenderer<HyperlinkCellWriter>();
            if (null != ReportTextCast.As(reportElement))
                return CreateRenderer<TextElementExporter>();
            if (null != ReportImageCast.As(reportElement))
                return CreateRenderer<ImageReportWriter>();
            if (null != CellsCast.As(reportElement))
                return CreateRenderer<CellElementRenderer>();
            if (null != ReportEquationCaster.AsReportEquation(reportElement))
                return CreateRenderer<EquationElementRenderer2>();
            throw new NotSupportedException(string.Format("{0} report element is not supported.", reportElement));
        }

        internal void Export(BaseReportElement reportElement)
        {
            // If no writer matches, GetRenderer throws NotSupportedException before anything is
            // written.
            GetRenderer(reportElement).WriteElement(m_worksheet, m_exportContext, reportElement);
        }
    }
}
