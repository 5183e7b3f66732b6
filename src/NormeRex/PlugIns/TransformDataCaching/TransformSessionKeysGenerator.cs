using System;

namespace NormeRex.PlugIns.TransformDataCaching
{
    /// <summary>
    /// Generator of cache keys of transformations.
    /// </summary>
    public static class TransformSessionKeysGenerator
    {
        /// <summary>
        /// Gets the cache key for a single curve fit transformation.
        /// </summary>
        /// <param name="zLayoutContainerIndex">Index of the layout container.</param>
        /// <returns>The cache key.</returns>
        public static string SCFKey(int zLayoutContainerIndex)
        {
            // SCF keys are the container index as text, e.g. 3 gives "3", so each layout container
            // gets its own list.
            return string.Format("{0}", zLayoutContainerIndex);
        }

        /// <summary>
        /// Gets the cache key for a general curve fit transformation.
        /// </summary>
        /// <returns>The cache key.</returns>
        public static string GCFKey()
        {
            // GCF always uses the one key "0", so all GCF data in a session lands in the same
            // list.
            return "0";
        }

        /// <summary>
        /// Gets the cache key for dose response curves transformation.
        /// </summary>
        /// <param name="zContainerIndex">The stage number of the drc transformation in the transform region.</param>
        /// <returns>The cache key.</returns>
        public static string DRCKey(int zContainerIndex)
        {
            // DRC and SCF keys share one format, so the same index yields the same key; they stay
            // apart only because each session type has its own cache.
            return string.Format("{0}", zContainerIndex);
        }
    }
}
