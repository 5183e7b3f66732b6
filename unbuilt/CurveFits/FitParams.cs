/*
 * Bundles a fitted curve with report and axis settings. At construction it predicts values for a
 * comma-separated input list and widens the plotting x range to cover them. The line methods pass
 * that widened range to FitLinePoints, while MinXCalibrators and MaxXCalibrators keep the bounds
 * as supplied. ValuesAre selects direction: 1 predicts y from x, and 2 predicts x from y.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CurveFits.Utility;

namespace CurveFits
{
    public class FitParams
    {
        private readonly int _reportType;
        private readonly CurveFitBase _fit;
        private readonly string _seriesName;
        private readonly int _valuesAre;
        private readonly String _toCalculate;
        private readonly double _minX;
        private readonly double _maxX;
        /// <summary>
        /// Set from the constructor's minX and maxX and never widened, unlike _minX and _maxX.
        /// </summary>
        private readonly double _minXCalibrators;
        private readonly double _maxXCalibrators;
        private readonly Boolean _isXAxisLog;
        private readonly Boolean _isYAxisLog;
        private readonly String _xAxisTitle;
        private readonly String _yAxisTitle;
        /// <summary>
        /// Holds a lazy LINQ query, so CalculateFromFit runs again each time the results are
        /// enumerated.
        /// </summary>
        private readonly IEnumerable<String> _predictResults;
        public FitParams(int reportType,CurveFitBase fit, string seriesName,int valuesAre, 
            string toCalculate, double minX, double maxX, Boolean isXAxisLog, Boolean isYAxisLog, String xAxisTitle, String yAxisTitle)
        {
            _reportType = reportType;
            _fit = fit;
            _seriesName = seriesName;
            _valuesAre = valuesAre;
            _toCalculate = toCalculate;
            _minXCalibrators = _minX = minX;
            _maxXCalibrators = _maxX = maxX;
            _isXAxisLog = isXAxisLog;
            _isYAxisLog = isYAxisLog;
            _xAxisTitle = xAxisTitle;
            _yAxisTitle = yAxisTitle;
            // Must run after the fields are assigned, because CreatePredictResults reads
            // ToCalculate, Fit and ValuesAre through this object. Any() below evaluates the first
            // element, so an invalid ValuesAre throws inside the constructor whenever ToCalculate
            // is non-empty.
            _predictResults = CreatePredictResults(this);

            double doubleValueMax;
            double doubleValueMin;
            if (_predictResults.Any())
            {
                Boolean success = false;
                // When the inputs are x values, the range comes from the input text; otherwise the
                // predicted outputs are x values, so the range comes from the results.
                if (PredictInputsAreX)
                {
                    success = StringMinMax.GetMinMax(ToCalculate, out doubleValueMin, out doubleValueMax);                    
                }
                else
                {
                    success = StringMinMax.GetMinMax(_predictResults, out doubleValueMin, out doubleValueMax);
                    
                }
                if (success)
                {
                    // Only widens and never narrows; for example, MinX 1, MaxX 10, ValuesAre 1 and
                    // ToCalculate "0.5,20" give a plotting range of 0.5 to 20.
                    if (doubleValueMin < MinX) _minX = doubleValueMin;
                    if (doubleValueMax > MaxX) _maxX = doubleValueMax;
                }
                
            }
            
            
      }

        public int ReportType { get { return _reportType; } }

        public CurveFitBase Fit { get { return _fit; } }

        public String SeriesName { get { return _seriesName; } }

        public int ValuesAre { get { return _valuesAre; } }

        /// <summary>
        /// Only 1 counts as x inputs; any other value makes PredictOutputsAreX true, though
        /// CalculateFromFit accepts only 1 or 2.
        /// </summary>
        public bool PredictInputsAreX { get { return ValuesAre == 1; } }

        public bool PredictOutputsAreX { get { return !PredictInputsAreX; } }

        public String ToCalculate { get { return _toCalculate; } }

        public double MinX { get { return _minX; } }

        public double MaxX { get { return _maxX; } }

        public bool IsXAxisLog { get { return _isXAxisLog; } }

        public String XAxisTitle
        {
            get { return _xAxisTitle; }
        }

        public String YAxisTitle
        {
            get { return _yAxisTitle; }
        }

        public Boolean IsYAxisLog { get { return _isYAxisLog; } }

        public IEnumerable<String> PredictResults
        {
            get { return _predictResults; }
        }

        public double MinXCalibrators { get { return _minXCalibrators; } }
        public double MaxXCalibrators { get { return _maxXCalibrators; } }

        public Tuple<double,double>[] ToFitLineDataPointsTuple()
        {
            // ToArray drives the lazy generator, so its argument exceptions are raised here.
            var d = FitLinePoints.CreateFitLineDataPointsTuple(Fit, MinX, MaxX, IsXAxisLog, IsYAxisLog).ToArray<Tuple<double, double>>();
            return d;
        }

        public Tuple<double, double>[] EstimateLineDataPointsTuple()
        {
            // Initial estimates exist only on UserDefined fits, and this check throws before any
            // point is generated.
            if (!(Fit is Fits.UserDefined.UserDefined))
            {
                throw new InvalidProgramException("Estimate line only relevant for UserDefined fit");
            }
            var d = FitLinePoints.CreateFitLineDataPointsTuple(Fit, MinX, MaxX, IsXAxisLog, IsYAxisLog, 0, true).ToArray<Tuple<double, double>>();
            return d;
        }

        private static IEnumerable<string> CreatePredictResults(FitParams fitParams)
        {
            if (string.IsNullOrEmpty(fitParams.ToCalculate))
            {
                // With no input text, there are no predictions and the constructor leaves MinX and
                // MaxX as supplied.
                return Enumerable.Empty<string>();
            }
            double[] d = StringSplit.SplitCsvAsDouble(fitParams.ToCalculate);
            return d.Select(x => CalculateFromFit(fitParams.Fit, fitParams.ValuesAre, x));
        }

        private static String CalculateFromFit(CurveFitBase fit, int valuesAre, double d)
        {
            PredictResult result;
            if (valuesAre == 1)
            {
                result = fit.CalculateY(d);
            }
            else if (valuesAre == 2)
            {
                result = fit.CalculateX(d);
            }
            else
            {
                throw new ArgumentException("valuesAre parameter is invalid");
            }
            if (result.Success)
            {
                // A successful prediction is formatted to 7 significant figures; a failed one
                // becomes the text "NaN" and stays in the results list.
                return NumberFormatting.SignificantFiguresOrInteger(result.Result, 7);
            }
            else
            {
                return "NaN";
            }
        }
    }
}
