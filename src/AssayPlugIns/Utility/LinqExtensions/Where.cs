using System;
using System.Collections.Generic;

namespace AssayPlugIns.Utility.LinqExtensions
{
    /// <summary>
    /// Finding items by a condition (called as Where.IndexesWhere(source, ...): AssayRun's
    /// LinqExtensions has the extension of the same name).
    /// </summary>
    public static class Where
    {
        /// <summary>
        /// The zero-based indexes of the items that meet the condition.
        /// </summary>
        public static IEnumerable<int> IndexesWhere<T>(IEnumerable<T> source, Func<T, bool> predicate)
        {
            int index = 0;
            foreach (var item in source)
            {
                if (predicate(item))
                    yield return index;
                index++;
            }
        }
    }
}
