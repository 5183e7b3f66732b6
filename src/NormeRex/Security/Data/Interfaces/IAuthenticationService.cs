/*
 * WCF duplex contract clients use to register and unregister a session, request log-in (anonymous
 * or with supplied credentials), log out, authenticate, change an interval, and send reset and
 * ping messages carrying a thumbprint. Every operation except RegisterClient is one-way, so
 * results reach the client only through IAuthenticationServiceCallback. SessionMode.Required needs
 * a sessionful binding.
 */
using System;
using System.ServiceModel;

namespace NormeRex.Security.Data.Interfaces
{
    [ServiceContract(SessionMode = SessionMode.Required,
        CallbackContract = typeof(IAuthenticationServiceCallback))]
    public interface IAuthenticationService: IDisposable
    {
        [OperationContract(IsOneWay = false)]
        UserState RegisterClient(int sessionId);

        [OperationContract(IsOneWay = true)]
        void UnregisterClient(int sessionId);

        [OperationContract(IsOneWay = true)]
        void RequestLogIn(int sessionId, bool anonymous);

        [OperationContract(IsOneWay = true)]
        void RequestAutoLogIn(int sessionId, string userName, string password);

        [OperationContract(IsOneWay = true)]
        void LogOut(int sessionId);

        [OperationContract(IsOneWay = true)]
        void RequestAuthenticate(int sessionId, string userName, string password);

        [OperationContract(IsOneWay = true)]
        void UpdateInterval(int sessionId, int interval);

        [OperationContract(IsOneWay = true)]
        void ClientReset(int sessionId, string thumbprint);

        [OperationContract(IsOneWay = true)]
        void ClientPing(int sessionId, string thumbprint);
    }
}
