namespace NormeRex.Analysis.SampleTable
{
    /// <summary>
    /// Pairs a matrix id with the limit that range checks test against.
    /// </summary>
    public readonly struct RangeLimitSettings
    {
        private readonly string _matrixId;
        private readonly double _limit;

        /// <summary>
        /// Initialize a new range limit implementation
        /// </summary>
        /// <param name="matrixId">the identifier of the riu primary matrix</param>
        /// <param name="limit">the range limit to test against</param>
        public RangeLimitSettings(string matrixId, double limit)
        {
            _matrixId = matrixId;
            _limit = limit;
        }

        public string MatrixId => _matrixId;

        public double Limit => _limit;
    }
}
