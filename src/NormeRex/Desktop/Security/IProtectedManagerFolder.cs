using NormeRex.PlugIns.IO;

namespace NormeRex.Desktop.Security
{
    /// <summary>
    /// The protected folder of the security manager's data (configuration files, users, logs),
    /// reached through the security account; a type of its own so that it can be resolved apart
    /// from other protected folders.
    /// </summary>
    public interface IProtectedManagerFolder : IProtectedFolder
    {
    }
}
