using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Common
{
    /// <summary>
    /// Represents the set of parameters necessary to log into an computer via username and password
    /// </summary>
    public struct UserCredentials
    {
        /// <summary>
        /// As a struct, a default instance holds null fields, so Domain is then null rather than
        /// ".".
        /// </summary>
        private readonly string myDomain;
        private readonly string myUsername;
        private readonly string myPassword;

        /// <summary>
        /// Initializes a new instance of <see cref="UserCredentials"/>
        /// </summary>
        public UserCredentials(string userName, string password, string domain = ".")
        {
            myUsername = userName;
            myPassword = password;
            // "." is the default domain and marks the local machine for IsLocal and Identity.
            myDomain = domain;
        }

        /// <summary>
        /// domain to login under.
        /// </summary>
        public string Domain
        {
            get { return myDomain; }
        }

        /// <summary>
        /// Gets username
        /// </summary>
        public string UserName
        {
            get { return myUsername; }
        }

        /// <summary>
        /// Gets password
        /// </summary>
        public string Password
        {
            get { return myPassword; }
        }

        /// <summary>
        /// determines whether it empty
        /// </summary>
        public bool IsEmpty
        {
            // Counts as empty only when both username and password are null or empty; one of them
            // alone is not enough.
            get { return string.IsNullOrEmpty(UserName) && string.IsNullOrEmpty(Password); }
        }

        /// <summary>
        /// checks if username belongs to local user
        /// </summary>
        public bool IsLocal
        {
            get { return WinContext.IsContextLocal(Domain); }
        }

        /// <summary>
        /// determines user identity like MyPc\admin if domain is '.'
        /// </summary>
        public string Identity
        {
            get { return NormeRex.Security.Data.Models.Identity.GetIdentityName(UserName, WinContext.GetExtendedDomainName(Domain)); }
        }
    }
}
