// Stand-in for the COM curve fits of the legacy instrument software's type library MCFITSLib (no COM here): the fit
// interfaces and classes MantaFit creates, over the library's FITERRORCODE and POLATECODE enums, whose one copy
// stands elsewhere in the library. The fits are made by NormeRex.CurveFits (its CurveFitFactory, over the Extreme.Numerics
// stand-in and MathNet.Numerics): the points (and their weights) are handed on, optionally as log10 values, and the
// coefficients, the goodness of fit and the interpolations come back in the numbering and the codes of the legacy library.
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;

namespace MCFITSLib
{
    public enum GOODNESSFITTYPE
    {
        GOODNESSFITTYPE_R2 = 0,
        GOODNESSFITTYPE_R = 1,
        GOODNESSFITTYPE_MSE = 2,
        GOODNESSFITTYPE_SYX = 3,
        GOODNESSFITTYPE_SS = 4,
    }

    public interface IMCFit
    {
        string Name { get; }
        bool LogDataX { get; set; }
        bool LogDataY { get; set; }
        bool SupportsPointWeighting { get; }
        bool SupportsParamFix { get; }
        bool SupportsParamEstimates { get; }
        bool UseFixedParams { get; set; }
        bool UseParamEstimates { get; set; }
        int NumCoeffs { get; }
        int NumMeasuresOfGoodnessOfFit { get; }
        string FitErrorMessage { get; }
        GOODNESSFITTYPE this[int index] { get; }
        void AddPoint(double x, double y);
        void AddWeightedPoint(double x, double y, double weight);
        void SetNewXRange(double xMin, double xMax);
        FITERRORCODE Fit();
        double CalculateY(double x, out POLATECODE polateCode);
        double CalculateX(double y, out POLATECODE polateCode);
        string get_CoeffName(int coeffNum);
        double get_CoeffVal(int coeffNum);
        double get_CoeffValByName(string coeffName);
        double get_GoodnessOfFit(GOODNESSFITTYPE goodnessFitType);
        string get_GoodnessOfFitDesc(int index);
        void set_FixedParam(int paramIndex, double value);
        void set_ParamEstimate(int paramIndex, double value);
    }

    public interface IMCLinearRegression : IMCFit { }
    public interface IMCPointToPoint : IMCFit { }
    public interface IMCCubicSpline : IMCFit { void SetLogSmoothness(double logSmoothness); }
    public interface IMCPolynomial : IMCFit { void SetOrder(int order); }
    public interface IMCFourParameter : IMCFit { }
    public interface IMCFiveParameter : IMCFit { }
    public interface IMCFallingExponential : IMCFit { }
    public interface IMCMichaelisMenten : IMCFit { }

    /// <summary>
    /// What every fit of the stand-in shares: the points, the fit of NormeRex.CurveFits they are handed to, and the
    /// legacy numbering of its coefficients (from 1, in the order of <see cref="CoeffNames"/>).
    /// </summary>
    public abstract class MCFit : IMCFit
    {
        static readonly string[] goodnessDescriptions = { "R²", "R", "MSE", "Syx", "SS" };

        readonly CurveFitData points = new CurveFitData();
        CurveFitBase curveFit;
        double xMin = double.NegativeInfinity;
        double xMax = double.PositiveInfinity;

        protected MCFit(string name, string curveFitName, params string[] coeffNames)
        {
            this.Name = name;
            this.CurveFitName = curveFitName;
            this.CoeffNames = coeffNames;
        }

        /// <summary>The name of the fit in NormeRex.CurveFits' CurveFitFactory.</summary>
        protected string CurveFitName { get; set; }

        /// <summary>The names of the fit's parameters in the NormeRex.CurveFits fit, in the legacy order.</summary>
        protected string[] CoeffNames { get; set; }

        public string Name { get; private set; }
        public bool LogDataX { get; set; }
        public bool LogDataY { get; set; }
        public bool SupportsPointWeighting => true;
        public bool SupportsParamFix => false;
        public bool SupportsParamEstimates => false;
        public bool UseFixedParams { get; set; }
        public bool UseParamEstimates { get; set; }
        public int NumCoeffs => this.CoeffNames.Length;
        // An interpolating fit (no coefficients) passes through its points: it has no goodness of fit to tell.
        public int NumMeasuresOfGoodnessOfFit => this.NumCoeffs == 0 ? 0 : goodnessDescriptions.Length;
        public string FitErrorMessage { get; private set; }
        public GOODNESSFITTYPE this[int index] => (GOODNESSFITTYPE)(index - 1);

        public void AddPoint(double x, double y)
        {
            this.points.Add(new CurveFitData.CurveFitDataPoint(x, y));
        }

        public void AddWeightedPoint(double x, double y, double weight)
        {
            this.points.Add(new CurveFitData.CurveFitDataPoint(x, y, weight));
        }

        public void SetNewXRange(double xMin, double xMax)
        {
            this.xMin = xMin;
            this.xMax = xMax;
        }

        public FITERRORCODE Fit()
        {
            this.curveFit = null;
            int usable = this.points.Count(p => p.Weight != 0);
            if (this.NumCoeffs >= 4 && usable < this.NumCoeffs)
            {
                this.FitErrorMessage = string.Format("There must be at least {0} data points with non-zero weight.", this.NumCoeffs);
                return FITERRORCODE.FITERRORCODE_INVALIDSET;
            }
            try
            {
                var fit = CurveFitFactory.Create(this.CurveFitName, new Weights(), this.points);
                var result = fit.Fit(this.LogDataX ? LogTransform.LogType.Log10 : LogTransform.LogType.None,
                    this.LogDataY ? LogTransform.LogType.Log10 : LogTransform.LogType.None);
                if (!result.Success)
                {
                    this.FitErrorMessage = result.ErrorMessage;
                    return FITERRORCODE.FITERRORCODE_ERROR;
                }
                this.curveFit = fit;
                this.FitErrorMessage = "";
                return FITERRORCODE.FITERRORCODE_OK;
            }
            catch (Exception e)
            {
                this.FitErrorMessage = e.Message;
                return FITERRORCODE.FITERRORCODE_ERROR;
            }
        }

        /// <summary>
        /// An x outside the range set by <see cref="SetNewXRange"/> is not calculated (XLTRANGE / XGTRANGE).
        /// </summary>
        public double CalculateY(double x, out POLATECODE polateCode)
        {
            if (this.curveFit == null)
            {
                polateCode = POLATECODE.POLATECODE_ERROR;
                return double.NaN;
            }
            if (x < this.xMin || x > this.xMax)
            {
                polateCode = x < this.xMin ? POLATECODE.POLATECODE_XLTRANGE : POLATECODE.POLATECODE_XGTRANGE;
                return double.NaN;
            }
            var result = this.curveFit.CalculateY(x);
            polateCode = result.Success && !double.IsNaN(result.Result) ? POLATECODE.POLATECODE_OK : POLATECODE.POLATECODE_ERROR;
            return result.Result;
        }

        /// <summary>
        /// A y the curve does not reach within its x range is below (YLTRANGE) or above (YGTRANGE) the curve's y at the
        /// ends of the range (the calibrators' x range when none was set).
        /// </summary>
        public double CalculateX(double y, out POLATECODE polateCode)
        {
            if (this.curveFit == null)
            {
                polateCode = POLATECODE.POLATECODE_ERROR;
                return double.NaN;
            }
            var result = this.curveFit.CalculateX(y);
            bool rangeSet = !double.IsInfinity(this.xMin) || !double.IsInfinity(this.xMax);
            if (result.Success && !double.IsNaN(result.Result) && (!rangeSet || (result.Result >= this.xMin && result.Result <= this.xMax)))
            {
                polateCode = POLATECODE.POLATECODE_OK;
                return result.Result;
            }
            double low = rangeSet ? this.xMin : this.points.X.Min();
            double high = rangeSet ? this.xMax : this.points.X.Max();
            var ends = new[] { this.curveFit.CalculateY(low), this.curveFit.CalculateY(high) }.Where(r => r.Success).Select(r => r.Result).ToList();
            if (ends.Count > 0 && y < ends.Min())
                polateCode = POLATECODE.POLATECODE_YLTRANGE;
            else if (ends.Count > 0 && y > ends.Max())
                polateCode = POLATECODE.POLATECODE_YGTRANGE;
            else
                polateCode = result.Success ? POLATECODE.POLATECODE_CANNOTFINDX : POLATECODE.POLATECODE_ERROR;
            return double.NaN;
        }

        public string get_CoeffName(int coeffNum)
        {
            return this.CoeffNames[coeffNum - 1];
        }

        public double get_CoeffVal(int coeffNum)
        {
            return this.get_CoeffValByName(this.get_CoeffName(coeffNum));
        }

        public double get_CoeffValByName(string coeffName)
        {
            var parameter = this.curveFit?.FitParameters?.ByParameter(coeffName);
            return parameter == null ? double.NaN : parameter.Value;
        }

        /// <summary>
        /// Worked out over the points as fitted (log10 values where the data is logged), weighted by the points' weights:
        /// SS the sum of squared residuals, MSE = SS / (n - number of coefficients), Syx its square root, R² = 1 - SS / the
        /// sum of squares about the mean, R its square root.
        /// </summary>
        public double get_GoodnessOfFit(GOODNESSFITTYPE goodnessFitType)
        {
            if (this.curveFit == null)
                return double.NaN;
            var data = this.curveFit.DataTransformed;
            var fitted = data.Select(p => this.curveFit.CalculateYTransformed(p.X).Result).ToList();
            double weightSum = data.Sum(p => p.Weight);
            double mean = data.Sum(p => p.Weight * p.Y) / weightSum;
            double ss = data.Select((p, i) => p.Weight * Math.Pow(p.Y - fitted[i], 2)).Sum();
            double ssTotal = data.Sum(p => p.Weight * Math.Pow(p.Y - mean, 2));
            double r2 = 1 - ss / ssTotal;
            double mse = ss / (data.Count - this.NumCoeffs);
            switch (goodnessFitType)
            {
                case GOODNESSFITTYPE.GOODNESSFITTYPE_R2:
                    return r2;
                case GOODNESSFITTYPE.GOODNESSFITTYPE_R:
                    return Math.Sqrt(r2);
                case GOODNESSFITTYPE.GOODNESSFITTYPE_MSE:
                    return mse;
                case GOODNESSFITTYPE.GOODNESSFITTYPE_SYX:
                    return Math.Sqrt(mse);
                default:
                    return ss;
            }
        }

        public string get_GoodnessOfFitDesc(int index)
        {
            return goodnessDescriptions[index - 1];
        }

        public void set_FixedParam(int paramIndex, double value)
        {
            throw new NotSupportedException("The " + this.Name + " fit does not support parameter fixing.");
        }

        public void set_ParamEstimate(int paramIndex, double value)
        {
            throw new NotSupportedException("The " + this.Name + " fit does not support parameter estimates.");
        }
    }

    public class MCLinearRegression : MCFit, IMCLinearRegression { public MCLinearRegression() : base("Linear Regression", "LinearRegression", "m", "c") { } }
    public class MCPointToPoint : MCFit, IMCPointToPoint { public MCPointToPoint() : base("PointToPoint", "PointToPoint") { } }

    /// <summary>
    /// A natural cubic spline through the points; the smoothness is kept (the spline is not smoothed).
    /// </summary>
    public class MCCubicSpline : MCFit, IMCCubicSpline
    {
        public MCCubicSpline() : base("Cubic Spline", "Cubic Spline") { }
        public double LogSmoothness { get; private set; }
        public void SetLogSmoothness(double logSmoothness) { this.LogSmoothness = logSmoothness; }
    }

    /// <summary>
    /// Orders 2 to 5 (quadratic to quintic regression); the coefficients a, b, c, ... from the constant term up.
    /// </summary>
    public class MCPolynomial : MCFit, IMCPolynomial
    {
        static readonly string[] curveFitNames = { null, "LinearRegression", "QuadraticRegression", "CubicRegression", "QuarticRegression", "QuinticRegression" };

        public MCPolynomial() : base("Polynomial", "QuadraticRegression", "a", "b", "c") { }

        public void SetOrder(int order)
        {
            if (order < 2 || order >= curveFitNames.Length)
                throw new ArgumentOutOfRangeException(nameof(order), "The polynomial fit's order must be 2 to 5.");
            this.CurveFitName = curveFitNames[order];
            this.CoeffNames = Enumerable.Range(0, order + 1).Select(i => ((char)('a' + i)).ToString()).ToArray();
        }
    }

    // The logistic fits' coefficients in the legacy order: 1 the response at no dose, 2 the slope, 3 the centre, 4 the
    // response at full dose (5 the asymmetry).
    public class MCFourParameter : MCFit, IMCFourParameter { public MCFourParameter() : base("Four Parameter", "4PL", "a", "b", "c", "d") { } }
    public class MCFiveParameter : MCFit, IMCFiveParameter { public MCFiveParameter() : base("Five Parameter", "5PL", "a", "b", "c", "d", "m") { } }
    public class MCFallingExponential : MCFit, IMCFallingExponential { public MCFallingExponential() : base("FallingExponential", "FallingExponential", "Y0", "V0", "K") { } }
    public class MCMichaelisMenten : MCFit, IMCMichaelisMenten { public MCMichaelisMenten() : base("MichaelisMenten", "MichaelisMenten", "Vmax", "Km") { } }
}
