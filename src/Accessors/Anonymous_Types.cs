/*
 * Defines seven sealed, immutable holders, each pairing two generically typed values under its own
 * names, so other code can group, key or carry two values as one object. Each type takes both
 * values in its constructor, stores them in readonly fields and exposes them through get-only
 * properties, so an instance never changes after it is built. Equality, hashing and text are value
 * based: two instances of the same closed generic type are equal when both fields are equal by the
 * default comparer. This makes them usable as dictionary keys and in grouping or distinct
 * operations. The types share no state and need no call order.
 */
namespace Accessors
{
    /// <summary>
    /// Holds a point and an index, both fixed at construction, so its hash code stays stable inside
    /// a hash-based collection as long as the held values keep their own equality unchanged.
    /// </summary>
    internal sealed class ValueIndexPair<TPoint, TIndex>
    {
        /// <summary>
        /// The debugger attribute hides both backing fields from variable windows so only the
        /// properties show. The fields of every type in this file carry the same attribute.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly TPoint _point;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly TIndex _uIndex;

        /// <summary>
        /// DebuggerHidden makes the debugger step over this constructor and the other marked
        /// members instead of stopping inside them.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public ValueIndexPair(TPoint point, TIndex uIndex)
        {
            // Values are stored as given, with no null check. Null is therefore a valid field
            // value for reference types, and Equals, GetHashCode and ToString below all handle it.
            this._point = point;
            this._uIndex = uIndex;
        }

        public TPoint Point
        {
            get
            {
                return this._point;
            }
        }

        public TIndex uIndex
        {
            get
            {
                return this._uIndex;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // The cast yields null for null input and for any other type, including a pair with
            // different type arguments. Because the class is sealed, no subclass can arrive here,
            // so an exact type match is the only check needed.
            var anon = value as ValueIndexPair<TPoint, TIndex>;
            // No == operator is defined for this class, so the first test is reference equality
            // and an instance compared with itself returns true at once. Otherwise both fields go
            // through the default equality comparer, which treats two nulls as equal. For example,
            // (3, 7) equals (3, 7) but not (3, 8).
            return (anon == this) ? true : ((anon != null) && System.Collections.Generic.EqualityComparer<TPoint>.Default.Equals(this._point, anon._point) && System.Collections.Generic.EqualityComparer<TIndex>.Default.Equals(this._uIndex, anon._uIndex));
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Folds the two field hashes into one value: start from a fixed seed times a fixed
            // multiplier, add the first field's hash, multiply again, then add the second's.
            // Swapping the two values therefore generally changes the result. The seed product is
            // marked unchecked because, as an overflowing constant expression, it would otherwise
            // fail to compile. A null field adds 0.
            return ((unchecked(-218627527 * -1521134295) + System.Collections.Generic.EqualityComparer<TPoint>.Default.GetHashCode(this._point)) * -1521134295 + System.Collections.Generic.EqualityComparer<TIndex>.Default.GetHashCode(this._uIndex));
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // Doubled braces print as literal braces. The ?. operator turns a null field into a
            // null argument, which string.Format renders as empty text. For example, point 3 and
            // index 7 give "{ p = 3, uIndex = 7 }", labelled p rather than Point.
            return string.Format(null, "{{ p = {0}, uIndex = {1} }}", new object[] { this._point?.ToString(), this._uIndex?.ToString() });
        }
    }

    /// <summary>
    /// Holds a count and an index, using the same immutable storage, equality and hashing scheme as
    /// ValueIndexPair but with a different hash seed.
    /// </summary>
    internal sealed class CountIndexPair<TCount, TIndex>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly TCount _count;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly TIndex _index;

        [System.Diagnostics.DebuggerHidden]
        public CountIndexPair(TCount count, TIndex index)
        {
            this._count = count;
            this._index = index;
        }

        public TCount count
        {
            get
            {
                return this._count;
            }
        }

        public TIndex index
        {
            get
            {
                return this._index;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            var anon = value as CountIndexPair<TCount, TIndex>;
            // Fields are compared by position, not as a set: count 0 with index 5 equals another
            // (0, 5) but not (5, 0).
            return (anon == this) ? true : ((anon != null) && System.Collections.Generic.EqualityComparer<TCount>.Default.Equals(this._count, anon._count) && System.Collections.Generic.EqualityComparer<TIndex>.Default.Equals(this._index, anon._index));
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // When both type arguments are int, the default comparer returns each int's own hash
            // code, so the result depends only on the seed, the multiplier and the two numbers.
            return ((unchecked(2018050397 * -1521134295) + System.Collections.Generic.EqualityComparer<TCount>.Default.GetHashCode(this._count)) * -1521134295 + System.Collections.Generic.EqualityComparer<TIndex>.Default.GetHashCode(this._index));
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // Here the labels match the property names, so the output reads, for example, "{ count
            // = 2, index = 0 }".
            return string.Format(null, "{{ count = {0}, index = {1} }}", new object[] { this._count?.ToString(), this._index?.ToString() });
        }
    }

    /// <summary>
    /// Holds a path and an index. Path equality follows the default comparer for TPath, so for
    /// string paths it is ordinal and case-sensitive.
    /// </summary>
    internal sealed class PathIndexPair<TPath, TIndex>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly TPath _path;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly TIndex _index;

        [System.Diagnostics.DebuggerHidden]
        public PathIndexPair(TPath path, TIndex index)
        {
            this._path = path;
            this._index = index;
        }

        public TPath Path
        {
            get
            {
                return this._path;
            }
        }

        public TIndex Index
        {
            get
            {
                return this._index;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            var anon = value as PathIndexPair<TPath, TIndex>;
            // With string paths, "A" and "a" under the same index are unequal, and so are the same
            // path under two different indexes.
            return (anon == this) ? true : ((anon != null) && System.Collections.Generic.EqualityComparer<TPath>.Default.Equals(this._path, anon._path) && System.Collections.Generic.EqualityComparer<TIndex>.Default.Equals(this._index, anon._index));
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Same fold as the other pairs with this type's own seed. A null path contributes 0
            // before the index hash is added.
            return ((unchecked(1951205939 * -1521134295) + System.Collections.Generic.EqualityComparer<TPath>.Default.GetHashCode(this._path)) * -1521134295 + System.Collections.Generic.EqualityComparer<TIndex>.Default.GetHashCode(this._index));
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // A null path prints as empty text, giving "{ Path = , Index = 1 }" for index 1.
            return string.Format(null, "{{ Path = {0}, Index = {1} }}", new object[] { this._path?.ToString(), this._index?.ToString() });
        }
    }

    /// <summary>
    /// Holds two values of any types under the neutral names First and Second.
    /// </summary>
    internal sealed class FirstSecondPair<TFirst, TSecond>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly TFirst _first;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly TSecond _second;

        [System.Diagnostics.DebuggerHidden]
        public FirstSecondPair(TFirst first, TSecond second)
        {
            this._first = first;
            this._second = second;
        }

        public TFirst First
        {
            get
            {
                return this._first;
            }
        }

        public TSecond Second
        {
            get
            {
                return this._second;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            var anon = value as FirstSecondPair<TFirst, TSecond>;
            // Both First and Second must match by their own type's default comparer. The order of
            // the two values matters.
            return (anon == this) ? true : ((anon != null) && System.Collections.Generic.EqualityComparer<TFirst>.Default.Equals(this._first, anon._first) && System.Collections.Generic.EqualityComparer<TSecond>.Default.Equals(this._second, anon._second));
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Same two-step fold with its own seed. The first value is multiplied once more than
            // the second, so the two do not contribute symmetrically.
            return ((unchecked(764176013 * -1521134295) + System.Collections.Generic.EqualityComparer<TFirst>.Default.GetHashCode(this._first)) * -1521134295 + System.Collections.Generic.EqualityComparer<TSecond>.Default.GetHashCode(this._second));
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // The labels t and i differ from the property names First and Second. For example,
            // ("x", 4) prints as "{ t = x, i = 4 }".
            return string.Format(null, "{{ t = {0}, i = {1} }}", new object[] { this._first?.ToString(), this._second?.ToString() });
        }
    }

    /// <summary>
    /// Holds a point and a point index, exposed through lowercase properties named point and
    /// uPointIndex.
    /// </summary>
    internal sealed class PointIndexPair<TPoint, TPointIndex>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly TPoint _point;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly TPointIndex _uPointIndex;

        [System.Diagnostics.DebuggerHidden]
        public PointIndexPair(TPoint point, TPointIndex uPointIndex)
        {
            this._point = point;
            this._uPointIndex = uPointIndex;
        }

        public TPoint point
        {
            get
            {
                return this._point;
            }
        }

        public TPointIndex uPointIndex
        {
            get
            {
                return this._uPointIndex;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            var anon = value as PointIndexPair<TPoint, TPointIndex>;
            // If TPoint is a reference type that does not override Equals, points compare by
            // reference. Two separately built points with equal contents then make the pairs
            // unequal.
            return (anon == this) ? true : ((anon != null) && System.Collections.Generic.EqualityComparer<TPoint>.Default.Equals(this._point, anon._point) && System.Collections.Generic.EqualityComparer<TPointIndex>.Default.Equals(this._uPointIndex, anon._uPointIndex));
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Same fold with this type's own seed. The result is only as stable as the point's own
            // hash code.
            return ((unchecked(1290435453 * -1521134295) + System.Collections.Generic.EqualityComparer<TPoint>.Default.GetHashCode(this._point)) * -1521134295 + System.Collections.Generic.EqualityComparer<TPointIndex>.Default.GetHashCode(this._uPointIndex));
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // Labels match the property names, for example "{ point = 1, uPointIndex = 2 }".
            return string.Format(null, "{{ point = {0}, uPointIndex = {1} }}", new object[] { this._point?.ToString(), this._uPointIndex?.ToString() });
        }
    }

    /// <summary>
    /// Holds a container and a container index, exposed as container and zContainerIndex.
    /// </summary>
    internal sealed class ContainerIndexPair<TContainer, TContainerIndex>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly TContainer _container;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly TContainerIndex _zContainerIndex;

        [System.Diagnostics.DebuggerHidden]
        public ContainerIndexPair(TContainer container, TContainerIndex zContainerIndex)
        {
            this._container = container;
            this._zContainerIndex = zContainerIndex;
        }

        public TContainer container
        {
            get
            {
                return this._container;
            }
        }

        public TContainerIndex zContainerIndex
        {
            get
            {
                return this._zContainerIndex;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            var anon = value as ContainerIndexPair<TContainer, TContainerIndex>;
            // When TContainer does not override Equals, two containers holding the same items are
            // unequal unless they are the same instance, because the default comparer then falls
            // back to reference equality.
            return (anon == this) ? true : ((anon != null) && System.Collections.Generic.EqualityComparer<TContainer>.Default.Equals(this._container, anon._container) && System.Collections.Generic.EqualityComparer<TContainerIndex>.Default.Equals(this._zContainerIndex, anon._zContainerIndex));
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // For such a container, the hash follows the instance rather than its contents,
            // consistent with the reference-based Equals above.
            return ((unchecked(1972819626 * -1521134295) + System.Collections.Generic.EqualityComparer<TContainer>.Default.GetHashCode(this._container)) * -1521134295 + System.Collections.Generic.EqualityComparer<TContainerIndex>.Default.GetHashCode(this._zContainerIndex));
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // The container's text is whatever its own ToString returns. For a collection that
            // does not override ToString, this is the type name rather than its items.
            return string.Format(null, "{{ container = {0}, zContainerIndex = {1} }}", new object[] { this._container?.ToString(), this._zContainerIndex?.ToString() });
        }
    }

    /// <summary>
    /// Holds a key and an attached data value. Both take part in equality, so two pairs with the
    /// same key but different data are unequal.
    /// </summary>
    internal sealed class KeyDataPair<TKey, TData>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly TKey _key;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly TData _data;

        [System.Diagnostics.DebuggerHidden]
        public KeyDataPair(TKey key, TData data)
        {
            this._key = key;
            this._data = data;
        }

        public TKey Key
        {
            get
            {
                return this._key;
            }
        }

        public TData Data
        {
            get
            {
                return this._data;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            var anon = value as KeyDataPair<TKey, TData>;
            // The data must match as well as the key. Code that needs key-only matching has to
            // compare the Key properties directly.
            return (anon == this) ? true : ((anon != null) && System.Collections.Generic.EqualityComparer<TKey>.Default.Equals(this._key, anon._key) && System.Collections.Generic.EqualityComparer<TData>.Default.Equals(this._data, anon._data));
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Same fold with its own seed. Because the data hash is added last, pairs sharing a
            // key still usually hash apart.
            return ((unchecked(-599984616 * -1521134295) + System.Collections.Generic.EqualityComparer<TKey>.Default.GetHashCode(this._key)) * -1521134295 + System.Collections.Generic.EqualityComparer<TData>.Default.GetHashCode(this._data));
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // The labels p and d differ from the property names Key and Data. For example, key 5
            // with data "x" prints as "{ p = 5, d = x }".
            return string.Format(null, "{{ p = {0}, d = {1} }}", new object[] { this._key?.ToString(), this._data?.ToString() });
        }
    }
}
