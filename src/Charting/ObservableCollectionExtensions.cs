/*
 * Sorts an ObservableCollection in place using per-item Move calls, so listeners see moves rather
 * than a rebuilt list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Charting
{
    static class ObservableCollectionExtensions
    {
        public static void SortInPlace<T>(
            this ObservableCollection<T> collection,
            Comparison<T> comparison)
        {
            List<T> sorted = new List<T>(collection);
            sorted.Sort(comparison);

            for (int i = 0; i < sorted.Count; i++)
            {
                int oldIndex = i;
                // Finds sorted[i] at or after i. For example, [3,1,2] becomes [1,3,2] at i=0 and
                // then [1,2,3] at i=1.
                while (!EqualityComparer<T>.Default.Equals(collection[oldIndex], sorted[i]))
                {
                    oldIndex++;
                }
                collection.Move(oldIndex, i);
            }
        }
    }
}
