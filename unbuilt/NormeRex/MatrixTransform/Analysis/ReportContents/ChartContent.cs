/*
 * Describes one report chart: titles and axis types, the x range, the series, the chart type and
 * optional size, spacing and customization. It also carries the transform number, plate index and
 * id that tag it as report content.
 */
using System;
using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.Analysis.ReportContents
{
    public class ChartContent : IReportContent
    {
        public ChartContent()
        {
            // Series starts as an empty list, so callers can add series without a null check.
            Series = new List<ReportChartSeries>();
        }

        public string ChartTitle { get; set; }

        public string XAxisTitle { get; set; }
        
        public ChartAxisType XAxisType { get; set; }

        public string YAxisTitle { get; set; }

        public ChartAxisType YAxisType { get; set; }

        public double XMax { get; set; }

        public double XMin { get; set; }

        public bool CalcYMin { get; set; }

        public List<ReportChartSeries> Series { get; set; }

        public int? RowSpaceAfter { get; set; }

        public ReportChartType Type { get; set; }

        public ReportChartSize? Size { get; set; }

        public ChartCustomization ChartCustomization { get; set; }

        public int TransformNumber { get; set; }
        public int PlateIndex { get; set; }

        public string ID { get; set; }

        /// <summary>
        /// The evaluation points also start as an empty list, and only code inside this assembly
        /// can reach them.
        /// </summary>
        internal List<Transforms.StandardCurveFit.EvaluationPoint> EvaluationPoints { get; set; } = new List<Transforms.StandardCurveFit.EvaluationPoint>();
    }
}
