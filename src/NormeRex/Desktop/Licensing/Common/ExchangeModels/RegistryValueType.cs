namespace NormeRex.Desktop.Licensing.Common.ExchangeModels
{
    /// <summary>
    /// The kind of value a registry record holds: a DWord (RegistryValueShort) or binary data (RegistryValueBinary).
    /// </summary>
    public enum RegistryValueType
    {
        DWord,
        Binary
    }
}
