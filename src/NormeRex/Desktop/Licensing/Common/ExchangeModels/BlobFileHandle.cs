namespace NormeRex.Desktop.Licensing.Common.ExchangeModels
{
    /// <summary>
    /// A handle to a file held by the licensing service (a profile's VEF or EFU file).
    /// </summary>
    public class BlobFileHandle
    {
    }
}
