/*
 * Fits a polynomial of a set order to the transformed data by weighted polynomial regression, then
 * refits the resulting polynomial with a LinearCurveFitter to get parameter standard deviations.
 * FitToTransformedData builds the model and the weight vector, fits, then stores named
 * coefficients and goodness measures. Both prediction methods use the model and polynomial that it
 * leaves in fields, so they need a successful fit first. Too few points give a failed FitResult
 * rather than an exception.
 */
using System.Linq;
using CurveFitSupport;
using Extreme.DataAnalysis.Models;
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.LinearAlgebra;
using Extreme.Statistics;
using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.Fits.Polynomial
{
    public class PolynomialRegression : CurveFitBase
    {
        private Extreme.Mathematics.Curves.Polynomial _regressionPolynomial;
        private PolynomialRegressionModel _polynomialRegressionModel;
        private readonly int _order;

        public PolynomialRegression(CurveFitData data, int order, Weights weights = null) : base(data, weights)
        {
            _order = order;
        }

        public int Order { get { return _order; } }

        /// <summary>
        /// An order-n polynomial has n + 1 coefficients, so a cubic needs at least 4 points; this
        /// figure also appears in the failure message.
        /// </summary>
        public override int MinPointsToFit { get { return Order + 1; } }

        protected override FitResult FitToTransformedData()
        {
            DenseVector<double> weightVector;
            // The same weight vector goes to the model and to the curve fitter, so both fits weigh
            // the points alike.
            InitializeRegressionComponents(out weightVector);
            try
            {
                _polynomialRegressionModel.Fit(); // can throw InsufficientDataException
            }
            catch (Extreme.Mathematics.InsufficientDataException)
            {
                var message = string.Format("At least {0} data points are required to fit polynomial regression with order {1}{2}.", MinPointsToFit, Order, GetDefinedPointsDescription());
                return FitResult.CreateFail(this, message);
            }
            // The fitted polynomial becomes the curve for the second fitter, whose standard
            // deviations and best-fit values are used below.
            _regressionPolynomial = _polynomialRegressionModel.GetRegressionPolynomial();
            var linearCurveFitter = SetupCurveFitter(weightVector);
            var result = linearCurveFitter.Fit();
            StoreCurveFitParameters(linearCurveFitter);
            CalculateGoodness();
            return FitResult.CreateSuccess(this);
        }

        private void StoreCurveFitParameters(LinearCurveFitter linearCurveFitter)
        {
            var stdevs = linearCurveFitter.GetStandardDeviations();
            FitParameters = new FitParameters();
            for (var i = 0; i <= Order; i++)
            {
                // Each model coefficient is checked against the fitter's value at the same index
                // before it is stored.
                FitParameterValidator.ValidateBestFitParameters(_polynomialRegressionModel.ParameterValues[i], linearCurveFitter.BestFitParameters[i]);

                // Code 97 is 'a', so the names run a, b, c and so on; order 2 yields a, b and c,
                // each used for both name arguments.
                var name = ((char)(97 + i)).ToString();

                FitParameters.Add(new FitParameter(name, name, _polynomialRegressionModel.ParameterValues[i], stdevs[i]));
            }
        }

        private void InitializeRegressionComponents(out DenseVector<double> weightVector)
        {
            // The model takes the y values first, then the x values, both from the transformed
            // data.
            _polynomialRegressionModel = new PolynomialRegressionModel(DataTransformed.Y.ToArray(), DataTransformed.X.ToArray(), Order);
            weightVector = Weights.GetWeightVector(DataTransformed);
            _polynomialRegressionModel.Data.Weights.Data = weightVector;
        }

        private LinearCurveFitter SetupCurveFitter(DenseVector<double> weightVector)
        {
            return new LinearCurveFitter
                {
                    Curve = _regressionPolynomial, 
                    XValues = DataTransformed.X.ToArray(), 
                    YValues = DataTransformed.Y.ToArray(), 
                    WeightVector = weightVector, 
                };
        }

        private void CalculateGoodness()
        {

            var goodnessMeasureTypeList = new GoodnessMeasures
                {
                    new GoodnessMeasure(GoodnessMeasureType.RSquared, _polynomialRegressionModel.RSquared),
                    new GoodnessMeasure(GoodnessMeasureType.AdjustedRSquared, _polynomialRegressionModel.AdjustedRSquared),
                    new GoodnessMeasure(GoodnessMeasureType.PValue, _polynomialRegressionModel.PValue),
                    new GoodnessMeasure(GoodnessMeasureType.StandardError, _polynomialRegressionModel.StandardError),
                    new GoodnessMeasure(GoodnessMeasureType.FStatistic, _polynomialRegressionModel.FStatistic),
                    new GoodnessMeasure(GoodnessMeasureType.AIC,_polynomialRegressionModel.GetAkaikeInformationCriterion()),
                    new GoodnessMeasure(GoodnessMeasureType.BIC,_polynomialRegressionModel.GetBayesianInformationCriterion()),
                    new GoodnessMeasure(GoodnessMeasureType.DWS,_polynomialRegressionModel.GetDurbinWatsonStatistic()),
                    new GoodnessMeasure(GoodnessMeasureType.DegreesOfFreedom,_polynomialRegressionModel.DegreesOfFreedom)
                };
            // AICc is applied to the list before the list is published to GoodnessMeasures.
            ApplyGoodnessMeasuresAICc(goodnessMeasureTypeList);
            GoodnessMeasures = goodnessMeasureTypeList;
        }

        public override PredictResult CalculateXTransformed(double y)
        {
            // The mean transformed x is handed to Solve alongside y; both the input and the result
            // are in transformed units.
            var averageX = CurveFitUtilities.AverageX(DataTransformed);
            return PredictResult.CreateSuccess(_regressionPolynomial.Solve(y, averageX));
        }

        public override PredictResult CalculateYTransformed(double x)
        {
            return PredictResult.CreateSuccess(_polynomialRegressionModel.Predict(x));
        }
    }
}
