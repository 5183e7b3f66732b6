/*
 * Rounds doubles to decimal places or significant figures: each public rounding method passes
 * Math.Round, Math.Ceiling or Math.Floor to one helper that scales by a power of ten, rounds and
 * scales back. Significant figures are first turned into decimal places using the value's base-10
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Data
{
    public static class NumericExtensions
    {
        public static double RoundSignificant(this double value, int figures)
        {
            return value.RoundSignificant(Math.Round, figures);
        }
        
        public static double CeilingSignificant(this double value, int figures)
        {
            return value.RoundSignificant(Math.Ceiling, figures);
        }

        /// <summary>
        /// Precision counts decimal places and may be negative: 2.341.Ceiling(2) scales to 234.1,
        /// ceils to 235 and gives 2.35.
        /// </summary>
        public static double Ceiling(this double value, int precision)
        {
            return value.RoundUp(Math.Ceiling, precision);
        }

        public static double FloorSignificant(this double value, int figures)
        {
            return value.RoundSignificant(Math.Floor, figures);
        }

        public static double Floor(this double value, int precision)
        {
            return value.RoundUp(Math.Floor, precision);
        }

        /// <summary>
        /// Returns the first of 0.1, 0.01, ... that is not above the smallest absolute value, e.g.
        /// 0.1 for {0.5, 3} and 0.01 for {0.05}; the loop runs at least once, and an empty sequence
        /// makes Min throw.
        /// </summary>
        public static double GetTolerance(this IEnumerable<double> values)
        {
            double minNonzeroAbsValue = values.Select(Math.Abs).Min();
            double tolerance = 1;
            do
            {
                tolerance = tolerance * 0.1;
            } while (tolerance > minNonzeroAbsValue);

            return tolerance;
        }

        // http://stackoverflow.com/a/19114351
        static double RoundSignificant(this double value, Func<double, double> rounding, int figures)
        {
            // Example: 1234.5 with 3 figures has ceiling order 4, giving -1 decimal places, so
            // 123.45 is rounded to 123 and scaled back to 1230.
            int wantedDigits = GetWantedDigits(value, figures);
            return RoundUp(value, rounding, wantedDigits);
        }

        static int GetWantedDigits(double value, int figures)
        {
            // Only 2 to 14 figures are accepted.
            if (figures <= 1 || figures >= 15) throw new ArgumentOutOfRangeException("figures");
            int order = value.GetCeilingOrder();
            return figures - order;
        }

        public static int GetCeilingOrder(this double value)
        {
            return (int)Math.Ceiling(GetOrder(value));
        }

        public static int GetFloorOrder(this double value)
        {
            return (int)Math.Floor(GetOrder(value));
        }

        static double GetOrder(double value)
        {
            // Zero gets order 0, which keeps Log10 from returning negative infinity.
            return value == 0 ? 0 : Math.Log10(Math.Abs(value));
        }

        static double RoundUp(this double value, Func<double, double> rounding, int wantedDigits)
        {
            double roundSteps = Math.Pow(10, wantedDigits);
            return rounding.Invoke(value * roundSteps) / roundSteps;
        }
    }
}
