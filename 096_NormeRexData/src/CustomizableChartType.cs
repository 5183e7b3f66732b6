namespace NormeRex.Data
{
    /// <summary>
    /// A collection of chart types that can be customized in the FormUI.
    /// </summary>
    public enum CustomizableChartType : int
    {
        /// <summary>
        /// Standard curve fit as traditional graph.
        /// </summary>
        StandardCurveFit = 0,

        /// <summary>
        /// Other curve fit model like Point to Point or Linear Regression.
        /// </summary>
        GeneralCurveFit,

        /// <summary>
        /// DoseResponse curve fit with IC25 marker.
        /// </summary>
        DoseResponseCurves,

        /// <summary>
        /// A collection of curves on a graph.
        /// </summary>
        CurveOverlay,

        /// <summary>
        /// A traditional XY plot.
        /// </summary>
        XYPlot,

        /// <summary>
        /// A histogram image.
        /// </summary>
        Histogram,

        /// <summary>
        /// Quality control limits chart.
        /// </summary>
        QCResults,

        /// <summary>
        /// A scatter plot chart.
        /// </summary>
        ScatterPlotXY,
        /// <summary>
        /// A flexible plot (the Excel chart editor, 097).
        /// </summary>
        FlexiPlot,
        /// <summary>
        /// A plot with one logarithmic axis (097).
        /// </summary>
        LogLinearPlot,
        /// <summary>
        /// A standard plot (097).
        /// </summary>
        StandardPlot,
        /// <summary>
        /// A pie chart (097).
        /// </summary>
        Pie,
        /// <summary>
        /// A chart whose type is not known (097 edits it as a RealTime chart).
        /// </summary>
        Unknown,
        /// <summary>
        /// A real-time chart (097).
        /// </summary>
        RealTime,
        /// <summary>
        /// No chart type given (097 edits it as an AnalyticalTool chart).
        /// </summary>
        None,
        /// <summary>
        /// A chart of an analytical tool (097).
        /// </summary>
        AnalyticalTool,

        /// <summary>An XY scatter chart (a cluster analysis step's).</summary>
        XYScatter,

        /// <summary>A fitted curve with its evaluation points (a standard curve fit step's).</summary>
        EvaluationPlot,
    }
}
