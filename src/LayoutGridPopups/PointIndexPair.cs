/*
 * Immutable generic pair of a point and an index, with value equality, hashing and a readable
 * string form; attributes keep its internals out of the debugger view.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace LayoutGridPopups
{
    internal sealed class PointIndexPair<TPoint, TIndex>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TPoint mPoint;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TIndex mIndex;

        [DebuggerHidden]
        public PointIndexPair(TPoint point, TIndex index)
            => (mPoint, mIndex) = (point, index);

		public TPoint Point => mPoint;
		public TIndex Index => mIndex;

		/// <summary>
		/// Each component is compared with its type's default comparer, so two null components
		/// count as equal.
		/// </summary>
		[DebuggerHidden]
		public override bool Equals(object value)
			=> ReferenceEquals(this, value)
			   || value is PointIndexPair<TPoint, TIndex> other
			   && EqualityComparer<TPoint>.Default.Equals(mPoint, other.mPoint)
			   && EqualityComparer<TIndex>.Default.Equals(mIndex, other.mIndex);

		/// <summary>
		/// Combines a fixed seed with each component's hash using the same multiplier, so equal
		/// pairs produce equal hashes.
		/// </summary>
		[DebuggerHidden]
		public override int GetHashCode()
			=> ((unchecked(1772713490 * -1521134295) + EqualityComparer<TPoint>.Default.GetHashCode(mPoint))
			     * -1521134295)
			+ EqualityComparer<TIndex>.Default.GetHashCode(mIndex);

		/// <summary>
		/// Null components print as empty text.
		/// </summary>
		[DebuggerHidden]
		public override string ToString()
			=> string.Format("{{ Point = {0}, Index = {1} }}",
							 new object[] { mPoint?.ToString(), mIndex?.ToString() });
	}
}
