/*
 * Holds a named point with X and Y coordinates and an identifier, all readable only inside the
 * assembly. Two points count as equal when their Id strings match ignoring case, and the
 * coordinates and Name play no part.
 */
using System;

namespace NormeRex.Analysis.Core.Helpers
{
    public class EvaluationPoint : IEquatable<EvaluationPoint>
    {
        private readonly double x;
        private readonly double y;
        private readonly string id;
        private readonly string name;

        public EvaluationPoint(double x, double y, string id, string name)
        {
            this.id = id;
            this.name = name;
            this.x = x;
            this.y = y;
        }

        internal double X => x;

        internal double Y => y;

        internal string Id => id;

        internal string Name => name;

        public bool Equals(EvaluationPoint other)
        {
            return string.Equals(Id, other?.Id, StringComparison.OrdinalIgnoreCase);
        }
    }
}
