using System;
using NormeRex.PlugIns.Interfaces.Security;
using UserManagementLibrary.Transactions;

namespace NormeRex.Security.UserManagement.Transactions
{
    /// <summary>
    /// One staged group change, replayed on the wrapped store by Apply. A creation or update carries
    /// the group; a removal only the group's name.
    /// </summary>
    public class GroupTransaction
    {
        private readonly GroupActionType _type;
        private readonly AuthorisationGroup _group;
        private readonly string _groupName;

        private GroupTransaction(GroupActionType type, AuthorisationGroup group, string groupName)
        {
            _type = type;
            _group = group;
            _groupName = groupName;
        }

        public static GroupTransaction BuildCreationTransaction(AuthorisationGroup group)
        {
            return new GroupTransaction(GroupActionType.Create, group, null);
        }

        public static GroupTransaction BuildUpdateTransaction(AuthorisationGroup group)
        {
            return new GroupTransaction(GroupActionType.Update, group, null);
        }

        public static GroupTransaction BuildRemoveTransaction(string groupName)
        {
            return new GroupTransaction(GroupActionType.Remove, null, groupName);
        }

        public void Apply(IAuthorisation authorisation)
        {
            if (authorisation == null)
            {
                throw new ArgumentNullException("authorisation");
            }

            switch (_type)
            {
                case GroupActionType.Create:
                    authorisation.CreateAuthorisationGroup(_group);
                    break;
                case GroupActionType.Update:
                    authorisation.UpdateAuthorisationGroup(_group);
                    break;
                case GroupActionType.Remove:
                    authorisation.RemoveAuthorisationGroup(_groupName);
                    break;
            }
        }
    }
}
