namespace NormeRex.Desktop.Configuration
{
    /// <summary>
    ///   Provides anonymous "null" instance of an account.
    /// </summary>
    public class AnonymousAccount : NormeRex.PlugIns.Configuration.IAccount
    {
        /// <summary>
        ///   Initialize the instance of AnonymousAccount class.
        /// </summary>
        public AnonymousAccount()
        {
        }

        /// <summary>
        ///   Flag to indicate since this is an Anonymous account the account is never authenticated.
        /// </summary>
        public bool IsAuthenticated
        {
            // Always false, so anything gated on authentication stays closed for this account.
            get { return false; }
        }

        /// <summary>
        /// Anonymous accounts have no name, so callers must handle a null Name.
        /// </summary>
        public string Name
        {
            get { return null; }
        }
    }
}
