/*
 * Public contract for reading settings into an existing SecurityConfiguration instance supplied by
 * the caller.
 */
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.IO;

namespace NormeRex.Security.Files
{
    public interface IConfigurationReader
    {
        void Read(SecurityConfiguration configuration);
    }
}
