using NormeRex.Security.Data.Interfaces;

namespace NormeRex.Security.XmlAuthentication.SyncServiceClients
{
    /// <summary>
    /// The state of the user's session that SimpleXmlAuthentication sets, raises (UserStateChanged) and reports to the
    /// synchronisation service: the identity and id of the user, the change of state and the error of a failed log-in.
    /// </summary>
    public class UserSessionState
    {
        public UserSessionState(string identityName, string userId, SessionChangedState state, string errorMessage)
        {
            IdentityName = identityName;
            UserId = userId;
            State = state;
            ErrorMessage = errorMessage;
        }

        public string IdentityName { get; }

        public string UserId { get; }

        public SessionChangedState State { get; }

        public string ErrorMessage { get; }

        public override string ToString()
        {
            return $"{{IdentityName: {IdentityName}; UserId: {UserId}; State: {State}; ErrorMessage: {ErrorMessage}.}}";
        }
    }
}
