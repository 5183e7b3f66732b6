using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.SecurityManagement.Transactions
{
    /// <summary>
    /// Holds a private copy of one saved options set so later edits by the caller do not change
    /// what is committed.
    /// </summary>
    public class SecurityOptionsAction
    {
        /// <summary>
        /// Defines the instance to store.
        /// </summary>
        private readonly ISecurityOptions _securityOptions;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SecurityOptionsAction(ISecurityOptions securityOptions)
        {
            // Copied here so the queued value is fixed at save time.
            _securityOptions = new SecurityOptions(securityOptions);
        }

        /// <summary>
        /// Commits the current security options instance to the given inner instance.
        /// </summary>
        /// <param name="securityOptionsManagement">The specified management instance inner worker.</param>
        public void Commit(ISecurityOptionsManagement securityOptionsManagement)
        {
            securityOptionsManagement.SaveOptions(_securityOptions);
        }

        public ISecurityOptions GetSecurityOptions()
        {
            // Returns a fresh copy each call, so callers cannot modify the queued value.
            return new SecurityOptions(_securityOptions);
        }
    }
}
