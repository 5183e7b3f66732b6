/*
 * Stores the authentication settings: the method, the context, a domain name, a routine account
 * and a group. The constructor is internal, so only code in this assembly creates instances, and
 * the shared base copies them onto another instance on request.
 */
using NormeRex.Security.Data.Helpers;

namespace NormeRex.Desktop.Security
{
    public class Authentication : CloneableConfigurationBase<Authentication>
    {
        private AuthenticationMethod method;
        private AuthenticationContext context;
        private string domainName;
        private string routineAccount;
        private string group;

        internal Authentication()
        {
        }

        public AuthenticationMethod Method
        {
            get { return this.method; }
            set { this.method = value; }
        }
        public AuthenticationContext Context
        {
            get { return this.context; }
            set { this.context = value; }
        }
        public string DomainName
        {
            get { return this.domainName; }
            set { this.domainName = value; }
        }
        public string RoutineAccount
        {
            get { return this.routineAccount; }
            set { this.routineAccount = value; }
        }
        public string Group
        {
            get { return this.group; }
            set { this.group = value; }
        }

        /// <summary>
        /// Copies all five settings; a setting added to this class must also be added here, or
        /// clones will drop it.
        /// </summary>
        protected override void CopyToPrivate(Authentication target)
        {
            target.Method = this.Method;
            target.Context = this.Context;
            target.DomainName = this.DomainName;
            target.RoutineAccount = this.RoutineAccount;
            target.Group = this.Group;
        }
    }
}
