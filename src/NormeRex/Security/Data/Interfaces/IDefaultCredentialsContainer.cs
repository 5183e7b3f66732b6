namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Provides way to automatically log in with predefined user name and password
    /// </summary>
    public interface IDefaultCredentialsContainer
    {
        /// <summary>
        /// Set only through Initialise; empty until then.
        /// </summary>
        string DefaultUserName { get; }

        /// <summary>
        /// Held in memory as given to Initialise.
        /// </summary>
        string DefaultPassword { get; }

        /// <summary>
        /// Must precede AutoLogIn, which uses these values.
        /// </summary>
        void Initialise(string defaultUserName, string defaultPassword);

        /// <summary>
        /// Performs authentication with default credentials
        /// </summary>
        /// <returns>True on success, false otherwise</returns>
        bool AutoLogIn();
    }
}
