/*
 * Holds a group and a type id as an immutable pair that compares by value, so it can serve as a
 * composite dictionary or set key. Equals and GetHashCode both use the two parts through their
 * default comparers, so equal pairs always hash alike.
 */
using System;
using System.Collections.Generic;
using App.FolderSecurity;

namespace ImportWizard
{
    using System.Diagnostics;

    internal sealed class GroupTypeKey<TGroup, TTypeId>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly TGroup group;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly TTypeId typeId;

        [global::System.Diagnostics.DebuggerHidden]
        public GroupTypeKey(TGroup group, TTypeId typeId)
        {
            this.group = group;
            this.typeId = typeId;
        }

        public TGroup Group { get { return this.group; } }
        public TTypeId TypeId { get { return this.typeId; } }

        [global::System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            var casted = value as GroupTypeKey<TGroup, TTypeId>;
            // The same instance is equal at once. Otherwise the as-cast yields null for null or
            // any other type, including other type arguments, and gives false; if the cast
            // succeeds, both parts must match.
            return this == casted || (casted != null && global::System.Collections.Generic.EqualityComparer<TGroup>.Default.Equals(this.group, casted.group) && global::System.Collections.Generic.EqualityComparer<TTypeId>.Default.Equals(this.typeId, casted.typeId));
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Folds the group hash, then the type id hash, into a fixed seed; unchecked lets
            // overflow wrap instead of throwing.
            return unchecked((-118033086 * -1521134295 + global::System.Collections.Generic.EqualityComparer<TGroup>.Default.GetHashCode(this.group)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<TTypeId>.Default.GetHashCode(this.typeId));
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            var values = ObjectArrayFactory.CreateObjectArray(2);
            // Null parts print as empty: a null group with TypeId 5 gives "{ Group = , TypeId = 5
            // }".
            values[0] = this.group == null ? default(string) : this.group.ToString();
            values[1] = this.typeId == null ? default(string) : this.typeId.ToString();
            return string.Format(null, "{{ Group = {0}, TypeId = {1} }}", values);
        }
    }
}
