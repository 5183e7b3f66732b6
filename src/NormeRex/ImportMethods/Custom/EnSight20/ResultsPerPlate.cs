/*
 * Models imported measurement values. Numeric and text results for a plate and well position both
 * derive from IterationResult, which carries the plate iteration, the iteration and the
 * plate-iteration start text. ResultsForMatrixOfPlate bundles a sequence of such results with a
 * 1-based plate number, a matrix number and the matrix's MatrixSnippet.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace NormeRex.ImportMethods.Custom.EnSight20
{
    [SuppressMessage("Style", "IDE1006:Naming Styles",
        Justification = "The 'Result' suffix is purposive for all classes here.")]
    internal class ImportedResult : IterationResult
    {
        /// <summary>
        /// For reads without iterations, the plate iteration, the iteration and the time are all
        /// -1, and the start text is null.
        /// </summary>
        public ImportedResult(int plateNum, int position, double result)
            : base(-1, -1, null)
        {
            PlateNum = plateNum;
            Position = position;
            Result = result;
            Time = -1;
        }

        public ImportedResult(int plateNum, int position, double result, int plateIteration, int iteration, double time,
            string plateIterationStart) : base(plateIteration, iteration, plateIterationStart)
        {
            PlateNum = plateNum;
            Position = position;
            Result = result;
            Time = time;
        }

        public int Position { get; }
        public double Result { get; }
        public double Time { get; }
        public int PlateNum { get; }
    }

    internal class ImportedFieldResult : IterationResult
    {
        /// <summary>
        /// Works like the numeric variant, but keeps the result as text instead of a double.
        /// </summary>
        public ImportedFieldResult(int plateNum, int position, string result) : base(-1, -1, null)
        {
            PlateNum = plateNum;
            Position = position;
            Result = result;
            Time = -1;
        }

        public ImportedFieldResult(int plateNum, int position, string result, int plateIteration, int iteration,
            double time, string plateIterationStart) : base(plateIteration, iteration, plateIterationStart)
        {
            PlateNum = plateNum;
            Position = position;
            Result = result;
            Time = time;
        }

        public int Position { get; }
        public string Result { get; }
        public double Time { get; }
        public int PlateNum { get; }
    }

    internal class IterationResult
    {
        public IterationResult(int plateIteration, int iteration, string plateIterationStart)
        {
            PlateIteration = plateIteration;
            Iteration = iteration;
            PlateIterationStart = plateIterationStart;
        }

        public int PlateIteration { get; }
        public string PlateIterationStart { get; }
        public int Iteration { get; }

        public override string ToString()
        {
            return $"PlateIteration: {PlateIteration} Iteration: {Iteration}";
        }

        /// <summary>
        /// Equality looks only at the runtime type and the two iteration numbers. Two results of
        /// the same subclass at the same iteration pair compare equal even if their plate, position
        /// or value differ, and instances of different subclasses never do.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            var other = obj as IterationResult;
            return Iteration == other.Iteration && PlateIteration == other.PlateIteration;
        }

        [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
        public override int GetHashCode()
        {
            // XOR agrees with Equals. Mirrored pairs such as (1,2) and (2,1) share the hash 3,
            // which only slows lookups.
            return Iteration ^ PlateIteration;
        }
    }


    internal class ResultsForMatrixOfPlate
    {
        internal int PlateNum { get; }
        internal int UMatrixIndex { get; }
        public MatrixSnippet Snippet { get; }
        internal IEnumerable<IterationResult> Results { get; }

        /// <summary>
        /// Both numbers must be at least 1, so 0 or a negative value throws ArgumentException
        /// before anything is assigned. Results is stored without being enumerated.
        /// </summary>
        internal ResultsForMatrixOfPlate(IEnumerable<IterationResult> results, int plateNum, int matrixNum, MatrixSnippet snippet)
        {
            if (matrixNum <= 0)
            {
                throw new ArgumentException("MatrixNum is 1-based");
            }

            if (plateNum <= 0)
            {
                throw new ArgumentException("PlateNum is 1-based");
            }

            Results = results;
            PlateNum = plateNum;
            UMatrixIndex = matrixNum;
            Snippet = snippet;
        }
    }
}
