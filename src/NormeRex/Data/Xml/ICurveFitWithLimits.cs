namespace NormeRex.Data.Xml {
    
    /// <summary>
    /// Curve fit settings with accuracy and precision limits for the samples read from the curve.
    /// </summary>
    public interface ICurveFitWithLimits {
        
        double LimitAccuracy { get; }
        
        double LimitPrecisionPcv { get; }
        
        /// <summary>
        /// Whether the %CV for the precision limit is taken from the input sample groups or from
        /// the output.
        /// </summary>
        LimitPrecisionPcvSource LimitPrecisionPcvSource { get; }
    }
}
