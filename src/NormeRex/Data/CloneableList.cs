/*
 * A List of cloneable items that hands out copies of its contents and leaves the stored items
 * unchanged.
 */
namespace NormeRex.Data
{
    using System.Collections.Generic;
    using System.Linq;
    using NormeRex.Data.Roslyn;
    using NormeRex.Data.Xml;

    public class CloneableList<T> : List<T> where T : class, ICloneable<T>
    {
        public CloneableList()
        {
        }

        public T[] GetClonedArray()
        {
            return GetCloned().ToArray();
        }

        public List<T> GetClonedList()
        {
            return GetCloned().ToList();
        }

        private IEnumerable<T> GetCloned()
        {
            // Evaluated lazily: each clone is passed to CopyObjectProperties with its source after
            // Clone, and every call produces fresh clones.
            return this.Select(o =>
            {
                var clone = o.Clone();
                o.CopyObjectProperties(clone);
                return clone;
            });
        }
    }
}
