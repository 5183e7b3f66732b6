using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Expressions
{
    /// <summary>
    /// Sequence helpers the expression functions read values with.
    /// </summary>
    internal static class SequenceExtensions
    {
        /// <summary>The item as a one-element array.</summary>
        public static T[] AsArray<T>(this T item) => new[] { item };

        /// <summary>The value as a one-element array, or an empty array when there is none.</summary>
        public static T[] AsArrayOrEmpty<T>(this T? value) where T : struct => value.HasValue ? new[] { value.Value } : Array.Empty<T>();

        /// <summary>
        /// The sequence, or the one element the factory makes when the sequence is empty; the factory runs only
        /// then (so it may throw to report an empty sequence).
        /// </summary>
        public static IEnumerable<T> DefaultIfEmpty<T>(this IEnumerable<T> source, Func<T> defaultFactory)
        {
            var any = false;
            foreach (var item in source)
            {
                any = true;
                yield return item;
            }
            if (!any)
            {
                yield return defaultFactory();
            }
        }
    }
}
