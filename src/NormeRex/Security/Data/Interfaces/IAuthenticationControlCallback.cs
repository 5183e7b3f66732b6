/*
 * Callback a controller implements so the service can ask it to act on a ControlHandle, take
 * credentials, show a message or bring its dialog forward. Every call is one-way.
 */
using System.ServiceModel;

namespace NormeRex.Security.Data.Interfaces
{
    [ServiceContract]
    public interface IAuthenticationControlCallback
    {
        [OperationContract(IsOneWay = true)]
        void ControlRequested(ControlHandle handle);

        [OperationContract(IsOneWay = true)]
        void AuthenticationRequested(string userName, string password);

        [OperationContract(IsOneWay = true)]
        void MessageReceived(string message);

        [OperationContract(IsOneWay = true)]
        void DialogToFrontRequested();
    }
}
