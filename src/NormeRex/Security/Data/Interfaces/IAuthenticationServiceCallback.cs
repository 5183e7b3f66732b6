/*
 * One-way notifications a registered client receives: user state changes with their reason, and
 * authentication results.
 */
using System.ServiceModel;

namespace NormeRex.Security.Data.Interfaces
{
    [ServiceContract]
    public interface IAuthenticationServiceCallback
    {
        [OperationContract(IsOneWay = true)]
        void UserStateChanged(string userName, string userId, SessionChangedState changedState);

        [OperationContract(IsOneWay = true)]
        void UserAuthenticated(bool success);
    }
}
