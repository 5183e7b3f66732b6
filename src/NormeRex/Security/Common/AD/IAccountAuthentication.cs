/*
 * Contract for checking a domain user's password and for changing it, each returning a result
 * object.
 */
using System.Security.Principal;

namespace NormeRex.Security.Common.AD
{
    public interface IAccountAuthentication
    {
        LogonResult AuthenticateUser(string domain, string userName, string password);
        ChangePasswordResult ChangePassword(string userIdentityName, string oldPassword, string newPassword);
    }
}
