/*
 * Read-only settings for disabling internet access and for the service root.
 */
namespace NormeRex.PlugIns.Configuration
{
    public interface IReadOnlySettings
    {
        bool DisableInternetAccess { get; }
        string NormeRexServiceRoot { get; }
    }
}
