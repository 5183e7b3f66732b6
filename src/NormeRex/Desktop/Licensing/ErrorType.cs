namespace NormeRex.Desktop.Licensing
{
    /// <summary>
    /// Why a license validation failed. None is the value of a license without error, so that a
    /// valid license never reads as, for example, support expired.
    /// </summary>
    public enum ErrorType
    {
        None,
        IdentityValidationFailed,
        NotActualized,
        Expired,
        SupportExpired
    }
}
