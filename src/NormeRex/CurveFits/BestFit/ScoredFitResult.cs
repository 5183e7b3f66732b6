using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.BestFit
{
    /// <summary>
    /// One fit of a best-fit search with its score and the method that made it.
    /// </summary>
    public class ScoredFitResult
    {
        public ScoredFitResult(FitResult fitResult, double score, Method method)
        {
            this.FitResult = fitResult;
            this.Score = score;
            this.Method = method;
        }

        public FitResult FitResult { get; }

        public double Score { get; }

        public Method Method { get; }

        /// <summary>The method's display name, else the fit's own.</summary>
        public string MethodDisplayName
        {
            get { return string.IsNullOrEmpty(this.Method.DisplayName) ? this.FitResult.Fit.DisplayName : this.Method.DisplayName; }
        }

        /// <summary>The name of the weighting the fit was made with.</summary>
        public string Weight
        {
            get { return this.FitResult.Fit.Weights.GetWeightName(); }
        }
    }
}
