using System.ServiceModel;
using NormeRex.Security.Data.Interfaces;

namespace NormeRex.Security.XmlAuthentication.SyncServiceClients
{
    /// <summary>
    /// Client of the synchronisation service's IAuthenticationControl (AuthenticationService) with a callback
    /// channel; the endpoint is the client endpoint of the program's configuration file.
    /// </summary>
    public class AuthenticationControlClient : DuplexClientBase<IAuthenticationControl>, IAuthenticationControl
    {
        public AuthenticationControlClient(InstanceContext callbackInstance)
            : base(callbackInstance)
        {
        }

        public UserState RegisterController(int sessionId) => Channel.RegisterController(sessionId);

        public void HandleSessionChangedState(int sessionId, string userIdentityName, string userId, SessionChangedState state) =>
            Channel.HandleSessionChangedState(sessionId, userIdentityName, userId, state);

        public void HandleUserAuthenticated(int sessionId, bool success) => Channel.HandleUserAuthenticated(sessionId, success);

        public void ControlReset(int sessionId) => Channel.ControlReset(sessionId);

        public void ControlPing(int sessionId, string thumbprint) => Channel.ControlPing(sessionId, thumbprint);
    }
}
