using System.ServiceModel;
using NormeRex.Security.Data.Interfaces;

namespace NormeRex.Security.XmlAuthentication.SyncServiceClients
{
    /// <summary>
    /// Client of the synchronisation service's IAuthenticationService (AuthenticationService) with a callback
    /// channel; the endpoint is the client endpoint of the program's configuration file.
    /// </summary>
    public class AuthenticationServiceClient : DuplexClientBase<IAuthenticationService>, IAuthenticationService
    {
        public AuthenticationServiceClient(InstanceContext callbackInstance)
            : base(callbackInstance)
        {
        }

        public UserState RegisterClient(int sessionId) => Channel.RegisterClient(sessionId);

        public void UnregisterClient(int sessionId) => Channel.UnregisterClient(sessionId);

        public void RequestLogIn(int sessionId, bool anonymous) => Channel.RequestLogIn(sessionId, anonymous);

        public void RequestAutoLogIn(int sessionId, string userName, string password) => Channel.RequestAutoLogIn(sessionId, userName, password);

        public void LogOut(int sessionId) => Channel.LogOut(sessionId);

        public void RequestAuthenticate(int sessionId, string userName, string password) => Channel.RequestAuthenticate(sessionId, userName, password);

        public void UpdateInterval(int sessionId, int interval) => Channel.UpdateInterval(sessionId, interval);

        public void ClientReset(int sessionId, string thumbprint) => Channel.ClientReset(sessionId, thumbprint);

        public void ClientPing(int sessionId, string thumbprint) => Channel.ClientPing(sessionId, thumbprint);
    }
}
