/*
 * WCF duplex contract through which a controller registers for a session and reports session state
 * changes, authentication results, resets and pings to the service. The service answers through
 * IAuthenticationControlCallback. SessionMode.Required needs a sessionful binding.
 */
using System;
using System.ServiceModel;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Data.Interfaces
{
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IAuthenticationControlCallback))]
    public interface IAuthenticationControl: IDisposable
    {
        /// <summary>
        /// This is the only two-way operation, so the caller blocks until the session's UserState
        /// comes back.
        /// </summary>
        [OperationContract(IsOneWay = false)]
        UserState RegisterController(int sessionId);  

        [OperationContract(IsOneWay = true)]
        void HandleSessionChangedState(int sessionId, string userIdentityName, string userId,
            SessionChangedState state);

        [OperationContract(IsOneWay = true)]
        void HandleUserAuthenticated(int sessionId, bool success);

        [OperationContract(IsOneWay = true)]
        void ControlReset(int sessionId);

        [OperationContract(IsOneWay = true)]
        void ControlPing(int sessionId, string thumbprint);
    }
}
