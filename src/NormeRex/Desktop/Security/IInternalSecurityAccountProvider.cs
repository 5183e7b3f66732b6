/*
 * Supplies the impersonation account tied to the manager folder.
 */
using NormeRex.PlugIns;

namespace NormeRex.Desktop.Security
{
    public interface IInternalSecurityAccountProvider
    {
        ImpersonationAccount GetManagerFolderAccount();
    }
}
