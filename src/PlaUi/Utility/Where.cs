using System;
using System.Collections.Generic;

namespace PlaUi.Utility
{
  /// <summary>
  /// Index-based LINQ-style helpers; indexes are zero-based positions in enumeration order.
  /// </summary>
  static class Where
  {
    /// <summary>
    /// Returns the first index where the predicate in true.
    /// If false is returned the result is an index of -1.
    /// </summary>
    internal static int IndexWhere<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
    {
      // The enumerator is not disposed, so iterator-based sources may not run their cleanup.
      var enumeratorTSource = source.GetEnumerator();
      int i = 0;
      while (enumeratorTSource.MoveNext())
      {
        var current = enumeratorTSource.Current;
        if (predicate(current))return i;
        i++;
      }
      return -1;
    }

    /// <summary>
    /// Returns all the indexes where the predicate in true.
    /// Returns an empty IEnumerable if received none.
    /// </summary>
    internal static IEnumerable<int> IndexesWhere<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
    {
      // Lazy: the source is enumerated only as results are consumed, and again on each new
      // enumeration.
      var enumeratorTSource = source.GetEnumerator();
      int i = 0;
      while (enumeratorTSource.MoveNext())
      {
        var current = enumeratorTSource.Current;
        if (predicate(current)) yield return i;
        i++;
      }
      
    }
    /// <summary>
    /// Yields each consecutive pair (item n, item n+1) that satisfies the predicate; sources with
    /// fewer than two items yield nothing.
    /// </summary>
    internal static IEnumerable<Tuple<TSource, TSource>> AdjacentPairWhere<TSource>(
  this IEnumerable<TSource> source, 
  Func<TSource, TSource, bool> predicate)
    {
      var iterator = source.GetEnumerator();
      TSource right = default(TSource);
      bool setLeft = false;
      if (!iterator.MoveNext())
      {
        yield break;
      }
      do
      {
        TSource left;
        if (!setLeft)
        {
          left = iterator.Current;
          setLeft = true;
        }
        else
        {
          // The previous right item becomes the new left, so every item except the ends appears in
          // two pairs.
          left = right;
        }
        if (!iterator.MoveNext())
        {
          yield break;
        }
        right = iterator.Current;
        if (predicate(left, right))
        {
          yield return new Tuple<TSource, TSource>(left, right);
        }
      } while (true);
    }
  }
}
