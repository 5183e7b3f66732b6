/*
 * Declares a contract for filling a passed-in SecurityConfiguration object from some source.
 */
using NormeRex.Desktop.Security;

namespace ConfigurationReaders
{
    internal interface ISecurityConfigurationReader
    {
        void ReadConfiguration(SecurityConfiguration configuration);
    }
}
