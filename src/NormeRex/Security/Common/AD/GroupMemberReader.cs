using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Security.Common.AD
{
    /// <summary>
    /// Reads the members of a group one by one; a member that cannot be read is logged and skipped,
    /// and the reader is then no longer complete.
    /// </summary>
    public class GroupMemberReader
    {
        private readonly GroupPrincipal group;
        private readonly ILog log;

        public GroupMemberReader(GroupPrincipal group, ILog log)
        {
            this.group = group ?? throw new ArgumentNullException(nameof(group));
            this.log = log;
            IsComplete = true;
        }

        /// <summary> False once a member could not be read. </summary>
        public bool IsComplete { get; private set; }

        public IEnumerable<Principal> GetMembers()
        {
            using (var members = this.group.GetMembers().GetEnumerator())
            {
                while (true)
                {
                    Principal member;
                    try
                    {
                        if (!members.MoveNext()) yield break;
                        member = members.Current;
                    }
                    catch (PrincipalOperationException ex)
                    {
                        // The enumerator cannot go on after a failed member; the list read so far stands.
                        this.log?.Error("GroupMemberReader.GetMembers: a member of " + this.group.Name + " could not be read.", ex);
                        IsComplete = false;
                        yield break;
                    }

                    yield return member;
                }
            }
        }
    }
}
