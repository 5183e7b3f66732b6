/*
 * Generates a fixed count of values between Min and Max, with subclasses supplying the start, the
 * step and a transform back from stepping space. GetPoints yields Min and Max directly and only
 * the interior points through step and transform, so the endpoints come out exact and N points
 * yield N values. Subclass constructors can read Min, Max and NumOfPoints because this base
 * constructor stores them first.
 */
using System;
using System.Collections.Generic;

namespace CurveFitSupport
{
    internal abstract class PointSequence
    {
        private readonly double min;
        private readonly double max;
        private readonly int numOfPoints;

        protected PointSequence(double min, double max, int numOfPoints)
        {
            // At least two points are needed, since both endpoints are always yielded and
            // subclasses divide by NumOfPoints - 1.
            if (numOfPoints < 2)
            {
                throw new ArgumentException("The range cannot be less than 2");
            }
            this.min = min;
            this.max = max;
            this.numOfPoints = numOfPoints;
        }

        protected abstract double InitialValue { get; }

        protected abstract double Increment { get; }

        protected abstract double Transform(double value);

        protected double Min => min;

        protected double Max => max;

        protected int NumOfPoints => numOfPoints;

        public IEnumerable<double> GetPoints()
        {
            yield return Min;
            var value = InitialValue;
            // Starts at 2 because the two endpoints are yielded outside the loop; with two points
            // the body never runs.
            for (var i = 2; i < NumOfPoints; i++)
            {
                value += Increment;
                yield return Transform(value);
            }
            yield return Max;
        }
    }
}
