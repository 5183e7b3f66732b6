/*
 * Holds calibration points for a curve fit and runs the shared steps of fitting and prediction,
 * leaving the model itself to subclasses. Fit records the x and y log transforms, builds the data
 * to fit (either the calibration list itself or a log-transformed copy), then calls the subclass's
 * FitToTransformedData. CalculateX and CalculateY wrap the subclass's transformed-space
 * predictions. Each logs its input on its own axis, predicts, and antilogs the result on the other
 * axis, returning any exception as a failed PredictResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CurveFits.Data;
using CurveFits.Utility;
using Extreme.Mathematics.LinearAlgebra;

namespace CurveFits
{
    public abstract class CurveFitBase
    {
        /// <summary>
        /// Null until Fit runs. Afterwards it is either the very same list as _calibrationData (no
        /// transform) or a new log-transformed copy.
        /// </summary>
        private CurveFitData _dataToFitTo;

        private readonly CurveFitData _calibrationData;

        private FitParameters _fitParameters;
        private GoodnessMeasures _goodnessMeasures;
        private string _weightMethod;
        private LogTransform.LogType _xTransform;
        private LogTransform.LogType _yTransform;


        // ReSharper disable once UnusedMember.Global - used in testing
        public CurveFitData DataTransformed
        {
            get
            {
                if (_dataToFitTo == null)
                {
                    throw new InvalidProgramException("Fit not called yet");
                }
                return _dataToFitTo;
            }
        }

        public CurveFitData DataCalibration
        {
            get
            {
                // _calibrationData is assigned in the constructor, so this throws only when the
                // constructor was given null, whether or not Fit has run.
                if (_calibrationData == null)
                {
                    throw new InvalidProgramException("Fit not called yet");
                }
                return _calibrationData;
            }
        }

        public CurveFitBase(CurveFitData data)
        {
            _calibrationData = data;
        }

        /// <summary>
        /// Fit calls this as its last step, after XTransform, YTransform and _dataToFitTo are all
        /// set; Fit returns its FitResult.
        /// </summary>
        protected abstract FitResult FitToTransformedData();

        public FitParameters FitParameters
        {
            get { return _fitParameters; }
            set { _fitParameters = value; }
        }

        public IEnumerable<double> FitParameterValues
        {
            get
            {
                // Projects lazily, so it reflects FitParameters as it is when enumerated; while
                // FitParameters is null, LINQ's Select throws.
                return FitParameters.Select(fp => fp.Value);
            }
        }

        public GoodnessMeasures GoodnessMeasures
        {
            get { return _goodnessMeasures; }
            set { _goodnessMeasures = value; }
        }

        /// <summary>This method assumes a linear response, i.e. that data has not been transformed</summary>
        public abstract PredictResult CalculateXTransformed(double y);
        /// <summary>This method assumes a linear response, i.e. that data has not been transformed</summary>
        public abstract PredictResult CalculateYTransformed(double x);


        public virtual PredictResult CalculateX(double y)
        {
            try
            {
                // Example: with YTransform Log10, y = 100 becomes 2; if the subclass returns 1 and
                // XTransform is Log10, the answer is 10. A non-positive y under a log transform
                // throws here and comes back as a failed result carrying the exception message.
                y = LogTransform.Log(y, YTransform);
                var result = CalculateXTransformed(y);

                if (result.Success)
                {
                    var xAntiLogged = LogTransform.AntiLog(result.Result, XTransform);
                    return PredictResult.CreateSuccess(xAntiLogged);
                }
                return result;

            }
            catch (Exception ex)
            {
                return PredictResult.CreateFail(ex.Message);
            }

        }

        public virtual PredictResult CalculateY(double x)
        {
            try
            {
                // Mirror of CalculateX: x is logged on the x axis and the predicted y antilogged
                // on the y axis; failed results pass through unchanged.
                x = LogTransform.Log(x, XTransform);
                var result = CalculateYTransformed(x);

                if (result.Success)
                {
                    var yAntiLogged = LogTransform.AntiLog(result.Result, YTransform);
                    return PredictResult.CreateSuccess(yAntiLogged);
                }

                return result;

            }
            catch (Exception ex)
            {
                return PredictResult.CreateFail(ex.Message);
            }
        }

        public FitResult Fit(LogTransform.LogType xTransform = LogTransform.LogType.None, LogTransform.LogType yTransform = LogTransform.LogType.None)
        {
            // The guard only sees non-None transforms, so a Fit with both axes None records
            // nothing it can detect and Fit may be called again.
            if ((XTransform != LogTransform.LogType.None) || YTransform != LogTransform.LogType.None)
            {
                throw new InvalidProgramException("TransformData has already been called - it should only be performed once");
            }

            XTransform = xTransform;
            YTransform = yTransform;

            if ((XTransform == LogTransform.LogType.None) && YTransform == LogTransform.LogType.None)
            {
                _dataToFitTo = _calibrationData;
            }
            else
            {
                CreateDataToFitToWithTransform();
            }
            return FitToTransformedData();
        }

        private void CreateDataToFitToWithTransform()
        {
            _dataToFitTo = new CurveFitData();
            foreach (var calibrationDatum in _calibrationData)
            {
                // LogTransform.Log throws on any non-positive value on a logged axis. That
                // exception leaves the transforms already recorded and _dataToFitTo partly filled.
                // Weights are carried over untransformed.
                double xLog = LogTransform.Log(calibrationDatum.X, XTransform);
                double yLog = LogTransform.Log(calibrationDatum.Y, YTransform);
                _dataToFitTo.Add(new CurveFitData.CurveFitDataPoint(xLog, yLog, calibrationDatum.Weight));
            }
        }

        public virtual string DisplayName
        {
            get
            {
                var name = ToString();

                // Replace acts on any substring, so order matters: removing "Fits." before
                // "CurveFits." would leave "Curve" behind for types in the CurveFits namespace.
                name = name.Replace("CubicSpline.", "").Replace("CurveFits.", "").Replace("Fits.", "").Replace("NonLinear.", "");

                return name.SplitCamelCase();
            }
        }

        public string WeightMethod
        {
            get { return _weightMethod; }
            set { _weightMethod = value; }
        }

        public LogTransform.LogType XTransform
        {
            get { return _xTransform; }
            private set { _xTransform = value; }
        }

        public LogTransform.LogType YTransform
        {
            get { return _yTransform; }
            private set { _yTransform = value; }
        }
    }
}
