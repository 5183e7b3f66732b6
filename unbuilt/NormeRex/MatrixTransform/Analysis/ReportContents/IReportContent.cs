namespace NormeRex.MatrixTransform.Analysis.ReportContents
{
    /// <summary>
    /// EquationType enum
    /// </summary>
    public enum EquationType
    {
        /// <summary>
        /// Inverse variants express the fitted curve solved for the independent variable; the
        /// WithValues variants include the fitted parameter values.
        /// </summary>
        FitEquation,
        FitEquationWithValues,
        FitEquationInverse,
        FitEquationInverseWithValues
    }

    /// <summary>
    /// Defines methods/properties required of an IReportContent object.
    /// </summary>
    public interface IReportContent
    {
        /// <summary>
        /// Gets/Sets the TransformNumber corresponding to the content item.
        /// </summary>
        int TransformNumber { get; set; }

        /// <summary>
        /// Gets/Sets the PlateIndex (if any) corresponding to the content item.
        /// </summary>
        int PlateIndex { get; set; }

        /// <summary>
        /// Gets/Sets the ID corresponding to the content item.
        /// </summary>
        string ID { get; set; }

    }
}
