/*
 * Declares one method that supplies the protected manager folder.
 */
using NormeRex.Desktop.Security;

namespace NormeRex.Security.Impersonation
{
    public interface IProtectedManagerFolderProvider
    {
        IProtectedManagerFolder Get();
    }
}
