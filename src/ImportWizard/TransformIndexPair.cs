/*
 * Holds a transform and an index as an immutable pair with value equality, so two pairs built from
 * equal parts act as the same key in a dictionary or set. Both parts feed Equals, GetHashCode and
 * ToString.
 */
using System;
using System.Collections.Generic;
using App.FolderSecurity;

namespace ImportWizard
{
    using System.Diagnostics;

    internal sealed class TransformIndexPair<TTransform, TIndex>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly TTransform transform;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly TIndex index;

        [global::System.Diagnostics.DebuggerHidden]
        public TransformIndexPair(TTransform transform, TIndex index)
        {
            this.transform = transform;
            this.index = index;
        }

        public TTransform Transform { get { return this.transform; } }
        public TIndex Index { get { return this.index; } }

        [global::System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            var casted = value as TransformIndexPair<TTransform, TIndex>;
            // True at once for the same instance. A null or mismatched-type argument fails the
            // cast; otherwise transform and index are compared with their default comparers.
            return this == casted || (casted != null && global::System.Collections.Generic.EqualityComparer<TTransform>.Default.Equals(this.transform, casted.transform) && global::System.Collections.Generic.EqualityComparer<TIndex>.Default.Equals(this.index, casted.index));
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Combines the transform hash and then the index hash into a fixed seed with a fixed
            // multiplier, wrapping on overflow because of unchecked.
            return unchecked((200384120 * -1521134295 + global::System.Collections.Generic.EqualityComparer<TTransform>.Default.GetHashCode(this.transform)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<TIndex>.Default.GetHashCode(this.index));
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            var values = ObjectArrayFactory.CreateObjectArray(2);
            // Null parts format as empty, so a null transform with index 2 prints "{ Transform = ,
            // Index = 2 }".
            values[0] = this.transform == null ? default(string) : this.transform.ToString();
            values[1] = this.index == null ? default(string) : this.index.ToString();
            return string.Format(null, "{{ Transform = {0}, Index = {1} }}", values);
        }
    }
}
