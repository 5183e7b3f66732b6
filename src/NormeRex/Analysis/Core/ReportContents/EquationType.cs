namespace NormeRex.Analysis.Core.ReportContents
{
    /// <summary>
    /// Selects how a fitted-curve equation is shown in the evaluation table.
    /// </summary>
    public enum EquationType
    {
        /// <summary>
        /// No equation is shown; zero keeps this the default for an unset value.
        /// </summary>
        None = 0,

        /// <summary>
        /// Equation function
        /// </summary>
        FitEquation = 1,

        /// <summary>
        /// Equation function with parameter values
        /// </summary>
        FitEquationWithValues = 2,

        /// <summary>
        /// Inverse equation function
        /// </summary>
        FitEquationInverse = 3,

        /// <summary>
        /// Inverse equation function with parameter values
        /// </summary>
        FitEquationInverseWithValues = 4
    }
}
