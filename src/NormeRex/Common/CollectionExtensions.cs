using System;

namespace NormeRex.Common
{
  public static class CollectionExtensions
  {
    /// <summary>
    /// Adds the elements of a specified array to the end of the specified
    /// <paramref name="collection"/>.
    /// </summary>
    /// <typeparam name="T">
    /// The type of elements in the collection.
    /// </typeparam>
    /// <param name="collection">
    /// The collection to add to.
    /// </param>
    /// <param name="items">
    /// The array of elements to add.
    /// </param>
    /// <exception cref="NotSupportedException">
    /// <paramref name="collection"/> is read-only.
    /// </exception>
    public static void AddRange<T>(
      this System.Collections.Generic.ICollection<T> collection, 
      System.Collections.Generic.IEnumerable<T> items)
    {
      // No null checks; a null collection or items throws NullReferenceException at this point.
      // Items are added in enumeration order, and an exception part way leaves the earlier ones
      // added.
      foreach (T item in items)
        collection.Add(item);
    }
    /// <summary>
    /// Performs the specified <paramref name="action"/> on each element of the current
    /// <paramref name="collection"/>.
    /// </summary>
    /// <typeparam name="T">
    /// The type of elements in the collection.
    /// </typeparam>
    /// <param name="collection">
    /// The collection to perform on.
    /// </param>
    /// <param name="action">
    /// The action to perform on each element of the collection.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="collection"/> or <paramref name="action"/>
    /// is a null reference.
    /// </exception>
    /// <exception cref="NotSupportedException">
    /// <paramref name="collection"/> is read-only. This condition is possible
    /// only if <paramref name="action"/> is modifying elements.
    /// </exception>
    public static void ForEach<T>(
      this System.Collections.Generic.IEnumerable<T> collection, 
      Action<T> action)
    {
      if (collection == null)
        throw new ArgumentNullException("collection");
      if (action == null)
        throw new ArgumentNullException("action");
      // Lazy sources are enumerated here; the action runs once per element, in order.
      foreach (T item in collection)
        action(item);
    }
    /// <summary>
    /// Removes all the elements that match the conditions defined by
    /// the specified predicate. 
    /// </summary>
    /// <typeparam name="T">
    /// The type of elements in the collection.
    /// </typeparam>
    /// <param name="collection">
    /// The collection to remove element.
    /// </param>
    /// <param name="predicate">
    /// The predicate of the elements to remove.
    /// </param>
    /// <returns>
    /// The number of elements removed from the <see cref="List{T}"/>.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="collection"/> or <paramref name="predicate"/>
    /// is a null reference.
    /// </exception>
    /// <exception cref="NotSupportedException">
    /// <paramref name="collection"/> is read-only and the predicate returns true.
    /// </exception>
    public static int RemoveAll<T>(this System.Collections.Generic.IList<T> collection,
      Predicate<T> predicate)
    {
      if (collection == null)
        throw new ArgumentNullException("collection");
      if (predicate == null)
        throw new ArgumentNullException("predicate");
      // List<T> uses its own RemoveAll, which runs in a single pass.
      if (collection is System.Collections.Generic.List<T>)
        return (collection as System.Collections.Generic.List<T>).RemoveAll(predicate);
      int removed = 0;
      // Walks backwards so RemoveAt does not shift indexes still to be visited.
      for (int i = collection.Count - 1; i >= 0; i--)
      {
        if (predicate(collection[i]))
        {
          collection.RemoveAt(i);
          removed++;
        }
      }
      return removed;
    }
    /// <summary>
    /// Changes the number of elements of a
    /// <see cref="T:System.Collections.Generic.IEnumerable`1"/> to the specified size.
    /// </summary>
    /// <typeparam name="T">
    /// The type of elements in <paramref name="source"/>.
    /// </typeparam>
    /// <param name="source">The source to resize.</param>
    /// <param name="count">
    /// The number of elements to return.
    /// This parameter is allowed to be 0.
    /// </param>
    /// <exception cref="ArgumentException">
    /// count is less than zero.
    /// </exception>
    /// <exception cref="ArgumentNullException">
    /// source is null.
    /// </exception>
    /// <returns>
    /// A <see cref="T:System.Collections.Generic.IEnumerable`1"/> of the specified size.
    /// </returns>
    public static System.Collections.Generic.IEnumerable<T> Resize<T>(
      System.Collections.Generic.IEnumerable<T> source, int count, T defaultValue = default(T))
    {
      // Deferred iterator: these checks run only when enumeration starts, not at the call.
      if (source == null)
        throw new ArgumentNullException("source");
      if (count < 0)
        throw new ArgumentException("Only non-negative values are allowed as the collection size.", "count");
      int originalIndex = 0;
      foreach (T element in source)
      {
        // Stops reading the source once count elements are yielded, so an infinite source is fine.
        if (originalIndex >= count) yield break;
        yield return element;
        originalIndex++;
      }
      // Pads with the default value if the source was short, e.g. 2 elements resized to 4 gives 2
      // defaults.
      for (; originalIndex < count; originalIndex++)
        yield return defaultValue;
    }
    /// <summary>
    /// Changes the number of elements of a
    /// <see cref="T:System.Collections.Generic.IEnumerable`1"/> to the specified size.
    /// </summary>
    /// <param name="source">The source to resize.</param>
    /// <param name="count">
    /// The number of elements to return.
    /// This parameter is allowed to be 0.
    /// </param>
    /// <param name="defaultValueTemplate">
    /// The value that filled in when the source lengh is
    /// less than <paramref name="count"/>.
    /// If the parameter
    /// <paramref name="defaultValueTemplate"/> is <c>null</c>,
    /// the new elment is an empty string.
    /// </param>
    /// <exception cref="ArgumentException">
    /// count is less than zero.
    /// </exception>
    /// <exception cref="ArgumentNullException">
    /// source is null.
    /// </exception>
    /// <returns>
    /// A <see cref="T:System.Collections.Generic.IEnumerable`1"/> of the specified size.
    /// </returns>
    public static System.Collections.Generic.IEnumerable<string> Resize(
      System.Collections.Generic.IEnumerable<string> source, int count,
      string defaultValueTemplate = null)
    {
      if (source == null)
        throw new ArgumentNullException("source");
      if (count < 0)
        throw new ArgumentException("Only non-negative values are allowed as the collection size.", "count");
      int originalIndex = 0;
      foreach (string element in source)
      {
        if (originalIndex >= count) yield break;
        yield return element;
        originalIndex++;
      }
      for (; originalIndex < count; originalIndex++)
      {
        // The template gets the zero-based index as {0} and the one-based position as {1}; "Col
        // {1}" at index 2 gives "Col 3". A template with bad placeholders throws FormatException
        // during enumeration.
        string value = defaultValueTemplate == null ? string.Empty :
          string.Format(defaultValueTemplate, originalIndex, originalIndex + 1);
        yield return value;
      }
    }
    /// <summary>
    /// Returns the zero-based position of the first match or -1; no null checks, so null arguments
    /// throw NullReferenceException.
    /// </summary>
    public static int IndexOf<TSource>(this System.Collections.Generic.IEnumerable<TSource> source, Func<TSource, bool> predicate)
    {
      int index = 0;
      foreach(var item in source)
      {
        if (predicate(item)) return index;

        index++;
      }
      return -1;
    }
  }
}
