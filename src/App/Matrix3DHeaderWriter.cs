/*
 * Builds the axis header of a three-dimensional matrix from the X and Y coordinates of its first
 * position whose point count equals width times height. Each axis is written in the first form
 * that fits: a count when the values run 1, 2, 3 and so on; a start:step:count or start:count
 * range when the step is constant; otherwise a CSV list. The position units are appended when they
 * are set.
 */
using NormeRex.Data.Pmc;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace App
{
    internal class Matrix3DHeaderWriter
    {
        private readonly Matrix3D<double> matrix;

        private readonly CultureInfo culture;

        public Matrix3DHeaderWriter(Matrix3D<double> matrix3D, CultureInfo culture)
        {
            this.matrix = matrix3D ?? throw new ArgumentNullException(nameof(matrix3D));
            this.culture = culture ?? throw new ArgumentNullException(nameof(culture));
        }

        private Matrix3D<double> Matrix
        {
            get
            {
                return this.matrix;
            }
        }

        private CultureInfo Culture
        {
            get
            {
                return this.culture;
            }
        }

        public string BuildHeader()
        {
            if (Matrix == null || !Matrix.Any())
            {
                return string.Empty;
            }
            // A position with more or fewer points than width times height is skipped, so the axes
            // come from a complete grid.
            Position3D<double> first = Matrix.FirstOrDefault(IsFullPosition);
            if (first == null)
            {
                return string.Empty;
            }
            HashSet<double> xValues;
            HashSet<double> yValues;
            CollectAxisValues(first, out xValues, out yValues);
            return "Indices X:" + FormatIndices(xValues) + ";Y:" + FormatIndices(yValues) + FormatUnits();
        }

        /// <summary>
        /// Sets collapse repeats. For example, a 3×2 grid with X in {1,2,3} and Y in {10,20} yields
        /// three X values and two Y values.
        /// </summary>
        private void CollectAxisValues(Position3D<double> position, out HashSet<double> xValues, out HashSet<double> yValues)
        {
            xValues = new HashSet<double>();
            yValues = new HashSet<double>();
            foreach (Point3D<double> point3D in position)
            {
                xValues.Add(point3D.X);
                yValues.Add(point3D.Y);
            }
        }

        private string FormatIndices(IReadOnlyCollection<double> values)
        {
            // The count is tried before the range, because a one-based unit-step run also has a
            // constant step. For example, {1,2,3} gives "3" rather than "1:3".
            return this.TryFormatAsCount(values)
                 ?? this.TryFormatAsRange(values) 
                 ?? NormeRex.Data.CsvFormatter.ConvertToCsv(values, this.Culture);
        }

        private string TryFormatAsCount(IReadOnlyCollection<double> values)
        {
            if (!this.IsOneBasedSequence(values))
            {
                return null;
            }
            double d = values.Last();
            return d.ToString("R", this.Culture);
        }

        private bool IsOneBasedSequence(IReadOnlyCollection<double> values)
        {
            if (!values.Any() || !values.First().Equals(1.0))
            {
                return false;
            }
            // Subtracting each index from its value gives 1 for every element of 1, 2, 3 and so
            // on, and any second distinct result breaks the run. For example, {1,2,4} gives 1, 1,
            // 2.
            return !values.Select((value, index) => value - index).Distinct().Skip(1).Any();
        }

        private string TryFormatAsRange(IReadOnlyCollection<double> values)
        {
            double step = default(double);
            if (!this.TryGetConstantStep(values, out step))
            {
                return null;
            }
            double firstValue = values.First();
            string arg = firstValue.ToString("R", this.Culture);
            string arg2 = values.Count().ToString();
            // A unit step is left out. For example, {3,4,5} gives "3:3".
            if (step != 1.0)
            {
                string arg3 = this.FormatStep(step);
                return arg + ":" + arg3 + ":" + arg2;
            }
            return arg + ":" + arg2;
        }

        private bool TryGetConstantStep(IReadOnlyCollection<double> values, out double step)
        {
            step = 0.0;
            // Two or fewer values never form a range, so {5,7} falls through to the CSV list.
            if (!values.Any() || values.Count <= 2)
            {
                return false;
            }
            // Differences are compared exactly and must reduce to a single value. For example,
            // {0,0.5,1,1.5} gives step 0.5 and renders "0:+0.5:4".
            double[] array = (from difference in values.Zip(values.Skip(1), (double previous, double next) => next - previous)
                              select difference).Distinct().ToArray<double>();
            if (array.Length != 1)
            {
                return false;
            }
            step = array[0];
            return true;
        }

        private string FormatUnits()
        {
            if (!string.IsNullOrEmpty(this.Matrix.PositionUnits))
            {
                return ";Units:" + this.Matrix.PositionUnits;
            }
            return string.Empty;
        }

        private bool IsFullPosition(Position3D<double> position)
        {
            return position.Count == this.Matrix.PositionWidth * this.Matrix.PositionHeight;
        }

        private string FormatStep(double d)
        {
            string arg;
            // Zero and positive steps get an explicit plus sign, and negative steps keep their own
            // sign from the R format.
            if (d < 0.0)
            {
                arg = string.Empty;
            }
            else
            {
                arg = "+";
            }
            return string.Format(this.Culture, "{0}{1:R}", arg, d);
        }
    }
}
