using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns.SampleData;

namespace NormeRex.PlugIns.TransformDataCaching
{
    /// <summary>
    /// The base class of an object that holds temporary session data.
    /// </summary>
    public abstract class TransformSessionBase<T> : ITransformSessionData, IEnumerable<ITransformData>, IEnumerable
        where T : ITransformData
    {
        private readonly int _zTransformIndex;
        /// <summary>
        /// Several data entries may share one key, so each key maps to a list that Add appends to
        /// in insertion order.
        /// </summary>
        private readonly Dictionary<string, List<ITransformData>> _cache = new Dictionary<string, List<ITransformData>>();

        /// <summary>
        /// Initializes the <see cref="TransformSessionBase{T}"/> model.
        /// </summary>
        /// <param name="zTransformIndex">The Z-transform index of started data processor.
        /// This is the index of the started surface.</param>
        protected TransformSessionBase(int zTransformIndex)
        {
            _zTransformIndex = zTransformIndex;
        }

        /// <summary>
        /// Gets transform index of the started data processor.
        /// This is the index of the started surface.
        /// </summary>
        public int ZTransformIndex
        {
            get { return _zTransformIndex; }
        }

        /// <summary>
        /// Gets the underlying dictionary that contains cached
        /// data.
        /// </summary>
        private Dictionary<string, List<ITransformData>> Cache
        {
            get { return _cache; }
        }

        /// <summary>
        /// Lazily loads the transform session data from calculation
        /// model.
        /// </summary>
        /// <param name="cacheKey">The key to cached data.</param>
        /// <returns>The collection of <see cref="ITransformData"/>.</returns>
        public IReadOnlyList<ITransformData> this[string cacheKey]
        {
            get
            {
                // Throws KeyNotFoundException for an unknown key; check ContainsKey first. The
                // returned list is the live cache list.
                return Cache[cacheKey];
            }
        }

        /// <summary>
        /// Determines whether the underlying cache contains
        /// the given <paramref name="cacheKey"/>.
        /// </summary>
        /// <param name="cacheKey">The key to cached data.</param>
        /// <returns>Whether <paramref name="cacheKey"/> is found.</returns>
        public bool ContainsKey(string cacheKey)
        {
            return Cache.ContainsKey(cacheKey);
        }

        /// <summary>
        /// Adds the given <paramref name="transformData"/> to the cache.
        /// </summary>
        /// <param name="cacheKey">The key to data cache.</param>
        /// <param name="transformData">The argument.</param>
        /// <exception cref="ArgumentNullException"><paramref name="transformData"/> is
        /// <c>null</c>.</exception>
        public void Add(string cacheKey, ITransformData transformData)
        {
            if (transformData == null)
                throw new ArgumentNullException("transformData");

            // The first entry under a key creates its list; later entries append, so a key is
            // never replaced or overwritten.
            if (Cache.ContainsKey(cacheKey))
            {
                Cache[cacheKey].Add(transformData);
            }
            else
            {
                Cache[cacheKey] = new List<ITransformData> { transformData };
            }
        }

        /// <summary>
        /// Iterator to all of the transform data that are cached.
        /// </summary>
        /// <returns>The iterator to <see cref="ITransformData"/>.</returns>
        public IEnumerator<ITransformData> GetEnumerator()
        {
            // Flattens every key's list into one sequence; the order across keys follows
            // dictionary enumeration and is not guaranteed.
            return Cache
                .SelectMany(c => c.Value)
                .GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
