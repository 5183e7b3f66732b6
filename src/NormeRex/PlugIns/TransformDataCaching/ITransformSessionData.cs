using System.Collections.Generic;

namespace NormeRex.PlugIns.TransformDataCaching
{
    /// <summary>
    /// The data cache for a transform session.
    /// </summary>
    public interface ITransformSessionData : IEnumerable<ITransformData>
    {
        /// <summary>
        /// Gets the index of the z transform.
        /// </summary>
        /// <value>
        /// The index of the z transform.
        /// </value>
        int ZTransformIndex { get; }

        /// <summary>
        /// Gets the <see cref="IReadOnlyList{TransformData}"/> with the specified cache key.
        /// </summary>
        /// <value>
        /// The <see cref="IReadOnlyList{ITransformData}"/>.
        /// </value>
        /// <param name="cacheKey">The cache key.</param>
        IReadOnlyList<ITransformData> this[string cacheKey] { get; }

        /// <summary>
        /// Determines whether the cache contains the key.
        /// </summary>
        /// <param name="cacheKey">The cache key.</param>
        /// <returns><c>true</c> if the key exists, otherwise <c>false</c>.</returns>
        bool ContainsKey(string cacheKey);

        /// <summary>
        /// Adds the specified cache key.
        /// </summary>
        /// <param name="cacheKey">The cache key.</param>
        /// <param name="transformData">The transform data.</param>
        void Add(string cacheKey, ITransformData transformData);
    }
}
