namespace NormeRex.PlugIns.Licensing
{
    /// <summary>
    /// License validity status.
    /// </summary>
    public interface ILicenseStatus
    {
        /// <summary>
        /// Is license or usage period valid?
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Is support expired?
        /// </summary>
        bool IsSupportExpired { get; }

        /// <summary>
        /// Error message.
        /// </summary>
        string ErrorMessage { get; }
    }
}
