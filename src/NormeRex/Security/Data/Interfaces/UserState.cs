/*
 * Serializable snapshot of a user's name, id and session suspension flag. DataMember marks all
 * three properties for the data contract, and the private setters stop other code from changing
 * them.
 */
using System.Runtime.Serialization;

namespace NormeRex.Security.Data.Interfaces
{
    [DataContract]
    public class UserState
    {
        public UserState(string userName, string userId, bool isSessionSuspended)
        {
            UserName = userName;
            UserId = userId;
            IsSuspended = isSessionSuspended;
        }

        [DataMember]
        public string UserName { get; private set; }

        [DataMember]
        public string UserId { get; private set; }

        [DataMember]
        public bool IsSuspended { get; private set; }

        public override string ToString()
        {
            // Doubled braces produce literal braces, and UserId is left out, e.g. "{UserName: u1;
            // IsSessionSuspended: True.}".
            return $"{{UserName: {UserName}; IsSessionSuspended: {IsSuspended}.}}";
        }
    }
}
