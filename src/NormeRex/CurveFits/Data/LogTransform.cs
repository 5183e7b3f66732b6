using System;

namespace NormeRex.CurveFits.Data
{
    /// <summary>
    /// Data log transformation support
    /// </summary>
    public class LogTransform
    {
        /// <summary>
        /// Available transformation choices
        /// </summary>
        public enum LogType
        {
            None,
            Log10,
            LogN,
            Log2
        };

        public LogTransform()
        { }

        /// <summary>
        /// Convert a string to a lot type.  If the transform type is unknown
        /// then the conversion cannot proceed and an exception is thrown.
        /// A null or empty string gives no transform.
        /// </summary>
        /// <param name="s">string representation</param>
        /// <returns>transform type</returns>
        public static LogType StringToLogType(string s)
        {
            // Empty or null text is treated as no transform rather than an error.
            if (string.IsNullOrEmpty(s))
            {
                return LogType.None;
            }
            // Matching is case-sensitive, so "log10" throws; the accepted strings match the enum
            // member names.
            switch (s)
            {
                case "None":
                    return LogType.None;
                case "Log10":
                    return LogType.Log10;
                case "LogN":
                    return LogType.LogN;
                case "Log2":
                    return LogType.Log2;
                default:
                    throw new ArgumentException(s + " is not a LogType");
            }
        }

        /// <summary>
        /// Attempt to calculate the log of an input value.
        /// </summary>
        /// <param name="d">value to log</param>
        /// <param name="logType">type of log</param>
        /// <returns>log value</returns>
        /// <exception cref="System.ArgumentException">
        /// Thrown if the input value is zero' or less.  Exception is thrown if the
        /// input logType is unknown.
        /// </exception>
        public static double Log(double d, LogType logType)
        {
            // None returns the input unchanged, including zero and negative values, before the
            // positive-value check.
            if (logType == LogType.None)
            {
                return d;
            }
            // Zero and negative values have no real logarithm, so they throw here. NaN fails this
            // test and passes on through Math.Log, which gives NaN.
            if (d <= 0.0)
            {
                throw new ArgumentException(
                    string.Format("Cannot log value: {0}", d));
            }
            switch (logType)
            {
                case LogType.Log10:
                    return Math.Log10(d);
                case LogType.LogN:
                    return Math.Log(d);
                case LogType.Log2:
                    return Math.Log(d, 2);
                default:
                    // Reached only for an int value cast to LogType outside the defined members.
                    throw new ArgumentException("LogType not recognised");
            }
        }

        /// <summary>
        /// Attempt to calculate the anti-log of an log value.
        /// </summary>
        /// <param name="d">log value</param>
        /// <param name="logType">type of log</param>
        /// <returns>anti log value</returns>
        /// <exception cref="System.ArgumentException">
        /// Thrown if the logType is unknown
        /// </exception>
        public static double AntiLog(double d, LogType logType)
        {
            // Unlike Log, no range check is needed: any real input has an anti-log, though large
            // values overflow to infinity.
            if (logType == LogType.None)
            {
                return d;
            }
            switch (logType)
            {
                case LogType.Log10:
                    // Inverse of Log10; example: 2.0 gives 100.
                    return Math.Pow(10, d);
                case LogType.LogN:
                    return Math.Exp(d);
                case LogType.Log2:
                    // Inverse of Log2; example: 3.0 gives 8.
                    return Math.Pow(2, d);
                default:
                    throw new ArgumentException("LogType not recognised");
            }
        }
    }
}
