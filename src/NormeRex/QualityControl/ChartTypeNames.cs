namespace NormeRex.QualityControl
{
    /// <summary>
    /// Defines class, that contains names of chart types.
    /// </summary>
    public static class ChartTypeNames
    {
        /// <summary>
        /// CUSUM chart name.
        /// </summary>
        public const string CusumChartTitle = "CUSUM";

        /// <summary>
        /// Names of Levey-Jennings chart.
        /// </summary>
        public const string LeveyJenningsChartTitle = "Levey–Jennings";

        /// <summary>
        /// Name of Control Chart type.
        /// </summary>
        public const string ControlChartTitle = "Control Chart";
    }
}
