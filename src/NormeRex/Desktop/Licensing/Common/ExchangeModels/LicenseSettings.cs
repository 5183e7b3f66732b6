namespace NormeRex.Desktop.Licensing.Common.ExchangeModels
{
    /// <summary>
    /// The license settings of a profile, as exchanged with the licensing service.
    /// </summary>
    public class LicenseSettings
    {
    }
}
