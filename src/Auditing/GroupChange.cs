using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace Auditing
{
    /// <summary>
    /// Represents a management action, such as insert/update/delete.
    /// </summary>
    internal class GroupChange
    {
        /// <summary>
        /// Defines the group to add or update.
        /// </summary>
        private readonly AuthorisationGroup _authorisationGroup;

        /// <summary>
        /// Defines the group identifier to use for the change.
        /// </summary>
        private readonly string _groupId;

        /// <summary>
        /// Constructor specifying the kind of change and its data.
        /// </summary>
        /// <param name="type">The kind of change.</param>
        /// <param name="authorisationGroup">The group instance.</param>
        /// <param name="groupId">The group identifier.</param>
        private GroupChange(GroupChangeKind type, AuthorisationGroup authorisationGroup, string groupId)
        {
            // Create changes carry only the group, remove changes only the identifier, and update
            // changes carry both.
            Type = type;
            _authorisationGroup = authorisationGroup;
            _groupId = groupId;
        }

        /// <summary>
        /// The type of transaction
        /// </summary>
        public GroupChangeKind Type { get; }

        /// <summary>
        /// Applies the change, using the given authorisation management instance.
        /// </summary>
        /// <param name="authorisation">The authorisation worker instance.</param>
        public void Apply(IAuthorisation authorisation)
        {
            // Each case returns straight away; an unknown kind does nothing and raises no error.
            switch (Type)
            {
                case GroupChangeKind.Create:
                    authorisation.CreateAuthorisationGroup(_authorisationGroup);
                    return;
                case GroupChangeKind.Update:
                    authorisation.UpdateAuthorisationGroup(_authorisationGroup);
                    return;
                case GroupChangeKind.Remove:
                    // RemoveAuthorisationGroup is called with whatever string was queued, which
                    // TransactionGroupManagement supplies as the group name.
                    authorisation.RemoveAuthorisationGroup(_groupId);
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Creates a group creation change.
        /// </summary>
        /// <param name="group">The group instance.</param>
        public static GroupChange ForCreate(AuthorisationGroup group)
        {
            return new GroupChange(GroupChangeKind.Create, group, null);
        }

        /// <summary>
        /// Creates a group update change.
        /// </summary>
        /// <param name="group">The group instance.</param>
        public static GroupChange ForUpdate(AuthorisationGroup group)
        {
            // The id is read from the group now, so a null group throws here rather than on
            // Commit.
            return new GroupChange(GroupChangeKind.Update, group, group.Id);
        }

        /// <summary>
        /// Creates a group removal change.
        /// </summary>
        /// <param name="groupId">The group identifier.</param>
        public static GroupChange ForRemove(string groupId)
        {
            return new GroupChange(GroupChangeKind.Remove, null, groupId);
        }
    }
}
