namespace NormeRex.Data.Interfaces {
    /// <summary>
    /// Represents logger level.
    /// </summary>
    public enum AnalysisLoggerLevel {
        /// <summary>
        /// Values rise with verbosity, so a higher number asks for more log output.
        /// </summary>
        None = 0,
        Summary = 1,
        Detailed = 2
    }
}
