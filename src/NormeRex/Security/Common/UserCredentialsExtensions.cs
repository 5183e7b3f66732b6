using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Common
{
    /// <summary>
    /// The identity name of credentials as the XML authentication modules look users up by it.
    /// </summary>
    public static class UserCredentialsExtensions
    {
        /// <summary>
        /// A user name that names its domain ("DOMAIN\user", as WindowsAuthentication and SimpleXmlAuthentication.AuthenticateUser
        /// build them) is kept; any other is named in the credentials' domain, the local context (".") leaving the plain
        /// name (WindowsUsersGateway knows its autologin account by the plain "MAD Autologin").
        /// </summary>
        public static string GetIdentityName(this UserCredentials credentials)
        {
            return Identity.CorrectIdentityName(credentials.UserName, credentials.Domain == "." ? null : credentials.Domain);
        }
    }
}
