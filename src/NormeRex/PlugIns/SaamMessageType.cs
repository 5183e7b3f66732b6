namespace NormeRex.PlugIns
{
    /// <summary>
    /// SAAM warning type
    /// </summary>
    public enum SaamMessageType
    {
        /// <summary>
        /// Just information without any requirements.
        /// </summary>
        Information,

        /// <summary>
        /// Exclamation about this measurement
        /// </summary>
        Exclamation,

        /// <summary>
        /// Warning about this instrument
        /// </summary>
        Warning,

        /// <summary>
        /// Error (the desktop's security state)
        /// </summary>
        Error,

        /// <summary>
        /// Alert for the administrator (the licence's support ending)
        /// </summary>
        AdministratorAlert
    }
}
