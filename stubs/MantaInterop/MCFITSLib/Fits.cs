// Stand-in for the COM curve fits of the legacy instrument software's type library MCFITSLib (no COM here): the fit
// interfaces and classes 001's MantaFit creates, over the library's FITERRORCODE and POLATECODE enums, whose one copy
// stands in 051. A plain stand-in: it keeps the points it is given and reports that the fit could not be made
// (FITERRORCODE_ERROR with a message), so the analyses that need a legacy curve fit report that in their advice.
using System.Collections.Generic;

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
    /// What every fit of the stand-in shares: the points, and the answer that no fit was made.
    /// </summary>
    public abstract class MCFit : IMCFit
    {
        readonly List<double[]> points = new List<double[]>();

        protected MCFit(string name, int numCoeffs)
        {
            this.Name = name;
            this.NumCoeffs = numCoeffs;
        }

        public string Name { get; private set; }
        public bool LogDataX { get; set; }
        public bool LogDataY { get; set; }
        public bool SupportsPointWeighting => true;
        public bool SupportsParamFix => false;
        public bool SupportsParamEstimates => false;
        public bool UseFixedParams { get; set; }
        public bool UseParamEstimates { get; set; }
        public int NumCoeffs { get; private set; }
        public int NumMeasuresOfGoodnessOfFit => 0;
        public string FitErrorMessage { get; private set; }
        public GOODNESSFITTYPE this[int index] => (GOODNESSFITTYPE)(index - 1);

        public void AddPoint(double x, double y)
        {
            this.points.Add(new[] { x, y, 1d });
        }

        public void AddWeightedPoint(double x, double y, double weight)
        {
            this.points.Add(new[] { x, y, weight });
        }

        public void SetNewXRange(double xMin, double xMax)
        {
        }

        public FITERRORCODE Fit()
        {
            this.FitErrorMessage = "The " + this.Name + " fit of the legacy curve fit library is not available.";
            return FITERRORCODE.FITERRORCODE_ERROR;
        }

        public double CalculateY(double x, out POLATECODE polateCode)
        {
            polateCode = POLATECODE.POLATECODE_ERROR;
            return double.NaN;
        }

        public double CalculateX(double y, out POLATECODE polateCode)
        {
            polateCode = POLATECODE.POLATECODE_ERROR;
            return double.NaN;
        }

        public string get_CoeffName(int coeffNum)
        {
            return ((char)('A' + coeffNum - 1)).ToString();
        }

        public double get_CoeffVal(int coeffNum)
        {
            return double.NaN;
        }

        public double get_CoeffValByName(string coeffName)
        {
            return double.NaN;
        }

        public double get_GoodnessOfFit(GOODNESSFITTYPE goodnessFitType)
        {
            return double.NaN;
        }

        public string get_GoodnessOfFitDesc(int index)
        {
            return this[index].ToString();
        }

        public void set_FixedParam(int paramIndex, double value)
        {
        }

        public void set_ParamEstimate(int paramIndex, double value)
        {
        }
    }

    public class MCLinearRegression : MCFit, IMCLinearRegression { public MCLinearRegression() : base("Linear Regression", 2) { } }
    public class MCPointToPoint : MCFit, IMCPointToPoint { public MCPointToPoint() : base("Point to Point", 0) { } }
    public class MCCubicSpline : MCFit, IMCCubicSpline
    {
        public MCCubicSpline() : base("Cubic Spline", 0) { }
        public void SetLogSmoothness(double logSmoothness) { }
    }
    public class MCPolynomial : MCFit, IMCPolynomial
    {
        public MCPolynomial() : base("Polynomial", 3) { }
        public void SetOrder(int order) { }
    }
    public class MCFourParameter : MCFit, IMCFourParameter { public MCFourParameter() : base("4 Parameter Logistic", 4) { } }
    public class MCFiveParameter : MCFit, IMCFiveParameter { public MCFiveParameter() : base("5 Parameter Logistic", 5) { } }
    public class MCFallingExponential : MCFit, IMCFallingExponential { public MCFallingExponential() : base("Falling Exponential", 3) { } }
    public class MCMichaelisMenten : MCFit, IMCMichaelisMenten { public MCMichaelisMenten() : base("Michaelis-Menten", 2) { } }
}
