using NormeRex.Security.Data.Interfaces;

namespace AppInfo
{
    /// <summary>
    /// Receives notifications about changes of the user's session
    /// </summary>
    internal interface ISessionChangeListener
    {
        /// <summary>
        /// Called after a user signs in, with the same identity name and id that are stored as the
        /// logged-in user.
        /// </summary>
        void NotifyUserLoggedIn(string identityName, string userId);

        void NotifySuspensionChanged(bool isSuspended);

        void NotifyLoggedOut();

        /// <summary>
        /// Reports a session change for a user, along with the kind of change it was.
        /// </summary>
        void NotifySessionChanged(string identityName, string userId, SessionChangedState state);
    }
}
