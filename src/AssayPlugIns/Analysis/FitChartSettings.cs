using AssayPlugIns.ReportElements;

namespace AssayPlugIns.Analysis
{
    ///<summary>
    ///Graphing settings for the fit chart.
    ///For more info see:<seealso cref="FitChart.CreateFitChart"/>
    ///</summary>
    public class FitChartSettings
    {
        public readonly string fitLineTitle;

        public readonly string chartTitle;
      
        public readonly string xAxisTitle;
        /// <summary>
        /// When true, points with X at or below zero are dropped from the chart, and non-positive
        /// fixed bounds on X are ignored.
        /// </summary>
        public readonly bool isXAxisLog;

        public readonly string yAxisTitle;
        /// <summary>
        /// When true, the same rule applies to Y.
        /// </summary>
        public readonly bool isYAxisLog;

        public readonly bool autoRangeXAxis;
        public readonly bool autoRangeYAxis;

        /// <summary>
        /// NaN means no fixed bound. These values are read only when the matching auto range flag
        /// is false.
        /// </summary>
        public readonly double fixedMinX;
        public readonly double fixedMinY;
        public readonly double fixedMaxX;
        public readonly double fixedMaxY;

        /// <summary>
        /// The points of the other samples worked out on the curve, which MantaFitPlugInBase adds to the analysis
        /// control's chart (BuildNonStandardPointsSeriesForAnalysisControl): whether they are added, shown when above
        /// zero, and how (no settings set them, so they are shown).
        /// </summary>
        public bool addPointsOnCurveSeriesOnChart = true;
        public int showPointsOnCurveSeriesOnChart = 1;
        public readonly Behaviour behaviour = new Behaviour();

        public class Behaviour
        {
            /// <summary>
            /// Only the points of samples not in error on their plate.
            /// </summary>
            public bool onlyPassingSamplePoints;
            public int nonStandardPointSeriesShapeWidth = 7;
            public int nonStandardPointSeriesShapeHeight = 7;
        }

        /// <summary>
        /// Both auto range flags default to true, so fixed bounds take effect only when the caller
        /// also passes false for that axis. Each of the four bounds is optional on its own.
        /// </summary>
        public FitChartSettings(string chartTitle, string fitLineTitle, string xAxisTitle, bool isXAxisLog, string yAxisTitle, bool isYAxisLog,
            double fixedMinX = double.NaN, double fixedMaxX = double.NaN, double fixedMinY = double.NaN, double fixedMaxY = double.NaN,
            bool autoRangeXAxis = true, bool autoRangeYAxis = true)
        {
            this.fitLineTitle = fitLineTitle;

            this.chartTitle = chartTitle;

            this.xAxisTitle = xAxisTitle;
            this.isXAxisLog = isXAxisLog;

            this.yAxisTitle = yAxisTitle;
            this.isYAxisLog = isYAxisLog;

            this.autoRangeXAxis = autoRangeXAxis;
            this.autoRangeYAxis = autoRangeYAxis;

            this.fixedMinX = fixedMinX;
            this.fixedMinY = fixedMinY;
            this.fixedMaxX = fixedMaxX;
            this.fixedMaxY = fixedMaxY;
        }
    }
}
