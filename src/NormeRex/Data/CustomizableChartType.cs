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
        /// A flexible plot (the Excel chart editor).
        /// </summary>
        FlexiPlot,
        /// <summary>
        /// A plot with one logarithmic axis (the Excel chart editor).
        /// </summary>
        LogLinearPlot,
        /// <summary>
        /// A standard plot (the Excel chart editor).
        /// </summary>
        StandardPlot,
        /// <summary>
        /// A pie chart (the Excel chart editor).
        /// </summary>
        Pie,
        /// <summary>
        /// A chart whose type is not known (the Excel chart editor edits it as a RealTime chart).
        /// </summary>
        Unknown,
        /// <summary>
        /// A real-time chart (the Excel chart editor).
        /// </summary>
        RealTime,
        /// <summary>
        /// No chart type given (the Excel chart editor edits it as an AnalyticalTool chart).
        /// </summary>
        None,
        /// <summary>
        /// A chart of an analytical tool (the Excel chart editor).
        /// </summary>
        AnalyticalTool,

        /// <summary>An XY scatter chart (a cluster analysis step's).</summary>
        XYScatter,

        /// <summary>A fitted curve with its evaluation points (a standard curve fit step's).</summary>
        EvaluationPlot,
    }
}
