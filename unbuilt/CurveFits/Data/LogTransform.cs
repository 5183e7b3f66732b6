/*
 * Converts between plain values and base-10, natural or base-2 logarithms, where None passes the
 * value through unchanged. StringToLogType maps the enum's exact names to values, and Log and
 * AntiLog are inverses of each other for each type, applied to either axis of a fit.
 */
using System;

namespace CurveFits.Data
{
    public class LogTransform
    {
        public enum LogType
        {
            None,
            Log10,
            LogN,
            Log2
        }

        public static LogType StringToLogType(string s)
        {
            // Null or empty counts as None. Any other string must match an enum name exactly, case
            // included, or an ArgumentException is thrown.
            if(string.IsNullOrEmpty(s)) return LogType.None;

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
                    throw new ArgumentException(string.Format("{0} is not a LogTyoe", s));
            }
        }

        public static double Log(double d, LogType logType )
        {
            double res;
            if (logType == LogType.None)
            {
                res = d;
            }
            else
            {
                // Zero and negatives are rejected before taking the log, since Math.Log10 and
                // Math.Log would otherwise return negative infinity or NaN rather than throw.
                if(d<=0) throw new ArgumentException(string.Format("Cannot log value: {0}", d));

                switch (logType)
                {
                    case LogType.Log10:
                        res = Math.Log10(d);
                        break;
                    case LogType.LogN:
                        res = Math.Log(d);
                        break;
                    case LogType.Log2:
                        // Example: Log2 of 8 is 3, and AntiLog(3, Log2) returns 8.
                        res = Math.Log(d, 2);
                        break;
                    default:
                        throw new ArgumentException("LogType not recognised");
                }
            }
            return res;
        }

        public static double AntiLog(double d, LogType logType)
        {
            double res;
            if (logType == LogType.None)
            {
                res = d;
            }
            else
            {
                // No range check is needed here: any finite input is accepted, though very large
                // ones overflow to positive infinity.
                switch (logType)
                {
                    case LogType.Log10:
                        res = Math.Pow(10.0, d);
                        break;
                    case LogType.LogN:
                        res = Math.Exp(d);
                        break;
                    case LogType.Log2:
                        res = Math.Pow(2.0, d);
                        break;
                    default:
                        throw new ArgumentException("LogType not recognised");
                }
            }
            return res;
        }
    }
}
