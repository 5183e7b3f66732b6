/*
 * Fits a cubic spline through the transformed data after collapsing replicate X values to their
 * mean Y, then answers forward and inverse predictions from that spline. The abstract base keeps
 * the spline kind chosen at construction and builds both the averaged data and the spline inside
 * FitToTransformedData. The Akima and natural subclasses only pick a kind, while the smoothing
 * subclass replaces CreateSpline to pass its smoothing parameter. Both prediction methods read
 * Spline and AveragedData, so they depend on an earlier successful fit.
 */
using System;
using System.Linq;
using CurveFitSupport;
using Extreme.Mathematics.Curves;
using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.Fits.CubicSpline
{
    public abstract class CubicSpline : CurveFitBase
    {
        #region Fields

        private Extreme.Mathematics.Curves.CubicSpline _spline;
        private readonly Extreme.Mathematics.Curves.CubicSplineKind _kind;

        /// <summary>
        /// Filled on each fit and read twice afterwards: as the spline knots and as the source of
        /// the starting guess for inverse prediction.
        /// </summary>
        private CurveFitData _averagedData;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The kind defaults to Smoothing when a caller omits it.
        /// </summary>
        public CubicSpline(CurveFitData data, Extreme.Mathematics.Curves.CubicSplineKind kind = Extreme.Mathematics.Curves.CubicSplineKind.Smoothing) : base(data, WeightsStatics.WeightsSlot)
        {
            _kind = kind;
        }

        #endregion Constructors

        #region Properties

        protected Extreme.Mathematics.Curves.CubicSpline Spline
        {
            get { return _spline; }
            set { _spline = value; }
        }

        private Extreme.Mathematics.Curves.CubicSplineKind Kind => _kind;


        protected CurveFitData AveragedData
        {
            get { return _averagedData; }
            set { _averagedData = value; }
        }

        #endregion Properties

        #region Methods

        protected override FitResult FitToTransformedData()
        {
            // Create a new data structure containing mean Y value for each X value
            AveragedData = CurveFitData.AverageReplicatesNoWeights(DataTransformed);
            // Replicates are merged before this count is taken, so three readings all at x = 1
            // become one point and the fit fails.
            if (AveragedData.Count < 2)
                return FitResult.CreateFail(this, GetInsufficientSplineFitPointsError());

            //fit to the transformed data
            try
            {
                // Any exception from building the spline becomes a failed FitResult carrying its
                // message, and Spline keeps its earlier value.
                Spline = CreateSpline();
                return FitResult.CreateSuccess(this);
            }
            catch (Exception ex)
            {
                return FitResult.CreateFail(this, ex.Message);
            }
        }

        /// <summary>
        /// The averaged X values are the knots and their mean Y values are the values the spline
        /// takes there.
        /// </summary>
        protected virtual Extreme.Mathematics.Curves.CubicSpline CreateSpline()
        {
            // Create a spline from the data, using knots based on the X-co-ordinates
            return new Extreme.Mathematics.Curves.CubicSpline(AveragedData.X.ToArray(), AveragedData.Y.ToArray(), Kind);
        }

        public override PredictResult CalculateXTransformed(double y)
        {
            // Solve works from a starting point, and here it is taken from the averaged data.
            // Where the spline crosses y more than once, this guess decides which X is returned.
            var guess = CurveFitUtilities.FindNearestX(AveragedData, y);
            return PredictResult.CreateSuccess(Spline.Solve(y, guess));
        }

        public override PredictResult CalculateYTransformed(double x)
        {
            // Evaluates the fitted spline at x in the transformed space.
            return PredictResult.CreateSuccess(Spline.ValueAt(x));
        }


        #endregion Methods


    }

    public class CubicSplineAkima:CubicSpline
    {
        public CubicSplineAkima(CurveFitData data, Weights weights = null) : base(data, Extreme.Mathematics.Curves.CubicSplineKind.Akima)
        {
        }

        public override int MinPointsToFit => 1;
    }

    public class CubicSplineNatural:CubicSpline
    {
        public CubicSplineNatural(CurveFitData data, Weights weights = null) : base(data,Extreme.Mathematics.Curves.CubicSplineKind.Natural)
        {
        }

        public override int MinPointsToFit => 1;
    }

    public class CubicSplineSmoothing:CubicSpline
    {
        /// <summary>
        /// Used by the constructor that takes no smoothing parameter.
        /// </summary>
        public const double DefaultSmoothing = 0.9;
        public CubicSplineSmoothing(CurveFitData data, double smoothingParameter, Weights weights = null) : base(data,Extreme.Mathematics.Curves.CubicSplineKind.Smoothing)
        {
            SmoothingParameter = smoothingParameter;
        }

        public CubicSplineSmoothing(CurveFitData data, Weights weights = null) : this(data, DefaultSmoothing, weights)
        {
        }

        public double SmoothingParameter { get; }

        /// <summary>
        /// Builds the spline through CreateSmooth with SmoothingParameter, so the stored Kind plays
        /// no part in this subclass.
        /// </summary>
        protected override Extreme.Mathematics.Curves.CubicSpline CreateSpline()
        {
            // Create a spline from the data, using knots based on the X-co-ordinates
            return Extreme.Mathematics.Curves.CubicSpline.CreateSmooth(AveragedData.X.ToArray(), AveragedData.Y.ToArray(), SmoothingParameter);
        }
    }
}
