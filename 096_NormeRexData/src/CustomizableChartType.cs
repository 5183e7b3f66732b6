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
    }
}
