/*
 * Turns a weight method name such as "1/x²" into a function of (x, y) that gives a point's weight
 * in a fit. WeightConstants lists the names the parser accepts. WeightFunction normalises a name
 * to lowercase ASCII and picks the matching function. It keeps the name as given for display.
 */
using System;
using System.Collections.Generic;
using Extreme.Mathematics.Curves;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits;
using NormeRex.CurveFits.Utility;

namespace NormeRex.CurveFits
{
  public class WeightConstants
  {
    public const string WeightNone = "none";
    public const string WeightOneOverX = "1/x";
    public const string WeightOneOverY = "1/y";
    public const string WeightOneOverXSquared = "1/x2";
    public const string WeightOneOverYSquared = "1/y2";
    public const string WeightXSquared = "x2";
    public const string WeightYSquared = "y2";

    public static IEnumerable<string> WeightMethodNames()
    {
      yield return WeightNone;
      yield return WeightOneOverX;
      yield return WeightOneOverY;
      yield return WeightOneOverXSquared;
      yield return WeightOneOverYSquared;
      yield return WeightXSquared;
      yield return WeightYSquared;
    }
  }

  public class WeightFunction
  {
    public WeightFunction(string weightMethod)
    {
      WeightMethod = weightMethod;
      WeightCalculateFunction = CreateFunction(weightMethod);
    }

    /// <summary>
    /// Shared unweighted instance, built from the "none" name.
    /// </summary>
    private static readonly WeightFunction none = new WeightFunction(WeightConstants.WeightNone);
    public static WeightFunction None => none;
    private string WeightMethod { get; }
    private Func<double, double, double> WeightCalculateFunction { get; }
    /// <summary>
    /// True for an empty name or when the chosen function is the unweighted one.
    /// </summary>
    public bool IsNone => string.IsNullOrEmpty(WeightMethod) || IsWeightNone();
    public double Calculate(CurveFitData.CurveFitDataPoint point) { return Calculate(point.X, point.Y); }
    public double Calculate(double x, double y) { return WeightCalculateFunction(x, y); }

    private Func<double, double, double> CreateFunction(string weightMethod)
    {
      string weight = ToAscii(weightMethod);
      // The length narrows the candidates before the string compare. For example, "1/X²"
      // normalises to "1/x2", which has length 4, and matches the 1/x² weight.
      switch (weight.Length)
      {
        // An empty name means no weighting rather than an error.
        case 0:
        case 4 when weight == WeightConstants.WeightNone:
          return WeightFunctions.None;
        case 3 when weight == WeightConstants.WeightOneOverX:
          return WeightFunctions.OneOverX;
        case 3 when weight == WeightConstants.WeightOneOverY:
          return WeightFunctions.OneOverY;
        case 4 when weight == WeightConstants.WeightOneOverXSquared:
          return WeightFunctions.OneOverXSquared;
        case 4 when weight == WeightConstants.WeightOneOverYSquared:
          return WeightFunctions.OneOverYSquared;
        case 2 when weight == WeightConstants.WeightXSquared:
          return (x, y) => x * x;
        case 2 when weight == WeightConstants.WeightYSquared:
          return (x, y) => y * y;
      }

      // Any name not listed in WeightConstants, after normalising, is rejected here.
      throw new ArgumentException("Unknown weight method");
    }

    // ToLower and Replace 2 superscript with normal 2
    private static string ToAscii(string weightMethod) { return weightMethod.Replace("²", "2").ToLower(); }
    /// <summary>
    /// Compares the stored delegate against WeightFunctions.None.
    /// </summary>
    private bool IsWeightNone() { return WeightCalculateFunction == WeightFunctions.None; }

    /// <summary>
    /// Return the name of the weight method that may or may not be used for this.FitWeigthCalculator.
    /// If not using a fit weight calculator or weight not known return "None".
    /// </summary>
    public string GetName()
    {
      // Returns the name as passed in, not the normalised one, with every "2" shown as a
      // superscript. For example, "1/x2" gives "1/x²".
      return (!string.IsNullOrEmpty(WeightMethod)) ? WeightMethod.Replace("2", "²") : "None";
    }
  }
}
