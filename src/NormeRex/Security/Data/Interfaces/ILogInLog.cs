namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Provides interface for login log.
    /// </summary>
    public interface ILogInLog: ISecurityLog
    {
        /// <summary>
        /// Logs login attempt
        /// </summary>
        /// <param name="success">True when success, false otherwise</param>
        /// <param name="description">Login attempt description</param>
        void LogLogInAttempt(string userName, string userId, bool success, string description);

        /// <summary>
        /// Logs user account lock out
        /// </summary>
        void LogUserLockedOut(string userName, string userId, string description);

        /// <summary>
        /// Logs logout operation
        /// </summary>
        /// <param name="description">Logout operation description</param>
        void LogLogOut(string userName, string userId, string description);

        /// <summary>
        /// Logs authentication event (usually happens after user has changed)
        /// </summary>
        /// <param name="description">Authentication description</param>
        void LogAuthentication(string userName, string userId, string description);
    }
}
