// Stand-in for the outside numerics library (Extreme.Statistics), handing the numerical work on to MathNet.Numerics.
using Extreme.DataAnalysis;
using Extreme.Mathematics;
using Extreme.Mathematics.Evaluation;
using Extreme.Numerics;

namespace Extreme.Statistics
{
    /// <summary>
    /// A regression model of a dependent variable, fitted by weighted least squares; its
    /// statistics are read after Fit.
    /// </summary>
    public abstract class RegressionModel
    {
        private FitStatistics _statistics;

        protected RegressionModel(Vector<double> dependentVariable)
        {
            DependentVariable = dependentVariable;
        }

        internal Vector<double> DependentVariable { get; }

        public ModelData Data { get; } = new ModelData();

        public ParameterVector Parameters { get; private set; }

        public Vector<double> ParameterValues => Parameters.Values;

        public double RSquared => _statistics.RSquared;

        public double AdjustedRSquared => _statistics.AdjustedRSquared;

        public double PValue => _statistics.PValue;

        public virtual double StandardError => _statistics.StandardError;

        public double FStatistic => _statistics.FStatistic;

        public double ResidualSumOfSquares => _statistics.ResidualSumOfSquares;

        /// <summary>
        /// The residual degrees of freedom: observations minus parameters.
        /// </summary>
        public int DegreesOfFreedom => _statistics.DegreesOfFreedom;

        public double GetAkaikeInformationCriterion() => _statistics.AkaikeInformationCriterion;

        public double GetBayesianInformationCriterion() => _statistics.BayesianInformationCriterion;

        public double GetDurbinWatsonStatistic() => _statistics.DurbinWatsonStatistic;

        public void Fit()
        {
            var y = DependentVariable.ToArray();
            var weights = MathNetBridge.WeightsOrOnes(Data.Weights.Data, y.Length);
            FitCore(y, weights, out var parameters, out var standardErrors, out var fittedValues);
            _statistics = new FitStatistics(y, fittedValues, weights, parameters.Length);
            Parameters = new ParameterVector(parameters, standardErrors, _statistics.DegreesOfFreedom);
        }

        internal abstract void FitCore(double[] y, double[] weights, out double[] parameters, out double[] standardErrors, out double[] fittedValues);
    }
}
