namespace NormeRex.PlugIns.Logging
{
    /// <summary>
    /// How much the log collects.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Nothing is collected.
        /// </summary>
        None,

        Detailed,

        /// <summary>
        /// Everything is collected, trace entries too.
        /// </summary>
        Verbose,
    }
}
