using System.Collections.Generic;

namespace NormeRex.PlugIns.TransformDataCaching
{
    /// <summary>
    /// The model that holds information about temporary session data
    /// which are utilized in reporting.
    /// </summary>
    public class AnalysisSessionData
    {
        /// <summary>
        /// Report content is exposed as the live list, so callers add or clear items directly;
        /// nothing here copies or guards it.
        /// </summary>
        private readonly List<IReportContent> _reportContent = new List<IReportContent>();
        /// <summary>
        /// One session per transform index; the key is the index passed to Add or the indexer, not
        /// read from the session object itself.
        /// </summary>
        private readonly Dictionary<int, ITransformSessionData> _cache = new Dictionary<int, ITransformSessionData>();

        /// <summary>
        /// Initializes the <see cref="AnalysisSessionData"/> model.
        /// </summary>
        public AnalysisSessionData()
        {
        }

        /// <summary>
        /// The list of <see cref="IReportContent"/> that will be reported on web.
        /// </summary>
        public List<IReportContent> ReportContent
        {
            get { return _reportContent; }
        }

        /// <summary>
        /// Returns the underlying dictionary that contains the list of
        /// <see cref="ITransformSessionData"/>.
        /// </summary>
        private Dictionary<int, ITransformSessionData> Cache
        {
            get { return _cache; }
        }

        /// <summary>
        /// Provides indexer access to <see cref="ITransformSessionData"/> objects
        /// that are cached.
        /// </summary>
        /// <param name="zTransformIndex">The transform index.</param>
        /// <returns>The <see cref="ITransformSessionData"/> that is indexed by
        /// <paramref name="zTransformIndex"/>.</returns>
        /// <exception cref="KeyNotFoundException">If <paramref name="zTransformIndex"/>
        /// has no corresponding <see cref="ITransformSessionData"/> object.</exception>
        public ITransformSessionData this[int zTransformIndex]
        {
            // Reading an index that was never added throws KeyNotFoundException; check
            // ContainsTransformCache first when absence is expected.
            get { return Cache[zTransformIndex]; }
            // Assigning through the indexer goes through Add, so setting an index that already
            // exists throws instead of replacing the session.
            set { Add(zTransformIndex, value); }
        }

        /// <summary>
        /// Determines whether the underlying cache contains
        /// a transform session data for the specified <paramref name="zTransformIndex"/>.
        /// </summary>
        /// <param name="zTransformIndex">The transform index.</param>
        /// <returns>Whether the transform session data exists in cache.</returns>
        public bool ContainsTransformCache(int zTransformIndex)
        {
            return Cache.ContainsKey(zTransformIndex);
        }

        /// <summary>
        /// Creates a new cache for <see cref="ITransformSessionData"/>
        /// with the specified <paramref name="zTransformIndex"/> as its key.
        /// </summary>
        /// <param name="zTransformIndex">The Z-Transform index for the transform session.</param>
        /// <param name="transformSessionData">The transform session data.</param>
        public void Add(int zTransformIndex, ITransformSessionData transformSessionData)
        {
            // Dictionary.Add rejects duplicate indexes with ArgumentException; a null session is
            // stored without complaint.
            Cache.Add(zTransformIndex, transformSessionData);
        }
    }
}
