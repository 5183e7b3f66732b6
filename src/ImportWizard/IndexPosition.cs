/*
 * Pairs an index with a position in an immutable object that compares by value, so it can key a
 * hash-based collection or be deduplicated. Equality and hashing both go through the default
 * comparers of the two type arguments.
 */
using System;
using System.Collections.Generic;
using App.FolderSecurity;

namespace ImportWizard
{
    using System.Diagnostics;

    internal sealed class IndexPosition<TIndex, TPosition>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly TIndex index;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly TPosition position;

        [global::System.Diagnostics.DebuggerHidden]
        public IndexPosition(TIndex index, TPosition position)
        {
            this.index = index;
            this.position = position;
        }

        public TIndex Index { get { return this.index; } }
        public TPosition Position { get { return this.position; } }

        [global::System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            var casted = value as IndexPosition<TIndex, TPosition>;
            // Reference equality short-circuits. A null or differently typed argument fails the
            // as-cast and gives false; otherwise index and position must both be equal.
            return this == casted || (casted != null && global::System.Collections.Generic.EqualityComparer<TIndex>.Default.Equals(this.index, casted.index) && global::System.Collections.Generic.EqualityComparer<TPosition>.Default.Equals(this.position, casted.position));
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Multiplies the seed by a fixed factor and adds the index hash, then multiplies again
            // and adds the position hash; unchecked lets the products wrap on overflow.
            return unchecked((-1267635609 * -1521134295 + global::System.Collections.Generic.EqualityComparer<TIndex>.Default.GetHashCode(this.index)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<TPosition>.Default.GetHashCode(this.position));
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            var values = ObjectArrayFactory.CreateObjectArray(2);
            // Null parts format as empty text, so index 3 with a null position prints "{ i = 3,
            // pos = }".
            values[0] = this.index == null ? default(string) : this.index.ToString();
            values[1] = this.position == null ? default(string) : this.position.ToString();
            return string.Format(null, "{{ i = {0}, pos = {1} }}", values);
        }
    }
}
