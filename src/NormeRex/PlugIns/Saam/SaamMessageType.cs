namespace NormeRex.PlugIns.Saam
{
    /// <summary>
    /// SAAM message types
    /// </summary>
    public enum SaamMessageType
    {
        /// <summary>
        /// The information message
        /// </summary>
        Information,

        /// <summary>
        /// The exclamation message
        /// </summary>
        Exclamation,

        /// <summary>
        /// The warning message
        /// </summary>
        Warning,

        /// <summary>
        /// The error message
        /// </summary>
        Error
    }
}
