using NormeRex.Desktop.Security;

namespace NormeRex.Security.Files
{
    /// <summary>
    /// Implementation provides an instance of the ISecurityConfigurationSource
    /// </summary>    
    public interface ISecurityConfigurationSourceProvider
    {
        /// <summary>
        /// Returns a new configuration source on each call.
        /// </summary>
        ISecurityConfigurationSource Create();
    }
}
