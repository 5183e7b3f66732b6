namespace NormeRex.Desktop.Licensing
{
    /// <summary>
    /// The kind of license. Serial and Subscription keep the order of the activation flags
    /// (Serial 0, Subscription 1), since ClientLicensing casts a flag's index to this type.
    /// </summary>
    public enum LicenseType
    {
        Serial,
        Subscription,
        Full
    }
}
