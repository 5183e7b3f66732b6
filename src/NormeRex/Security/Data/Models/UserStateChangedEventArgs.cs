using System;
using NormeRex.Security.Data.Interfaces;

namespace NormeRex.Security.Data.Models
{
    /// <summary> Raised when the session of a user changes state. </summary>
    public class UserStateChangedEventArgs : EventArgs
    {
        public UserStateChangedEventArgs(string identityName, string userId, SessionChangedState state, string errorMessage)
        {
            IdentityName = identityName;
            UserId = userId;
            State = state;
            ErrorMessage = errorMessage;
        }

        public string IdentityName { get; private set; }
        public string UserId { get; private set; }
        public SessionChangedState State { get; private set; }
        public string ErrorMessage { get; private set; }

        /// <summary> The state of a session as SimpleXmlAuthentication sets it. </summary>
        public UserStateChangedEventArgs(NormeRex.Security.XmlAuthentication.SyncServiceClients.UserSessionState state)
            : this(state.IdentityName, state.UserId, state.State, state.ErrorMessage)
        {
        }
    }
}
