/*
 * Carries the results of one matrix on one plate, together with its snippet and 1-based plate and
 * matrix numbers.
 */
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.EnSight30 {
    internal class ResultsForMatrixOfPlate {
        internal int PlateNum { get; }
        internal int UMatrixIndex { get; }
        public MatrixSnippet Snippet { get; }
        internal IEnumerable<IterationResult> Results { get; }

        /// <summary>
        /// Zero or negative numbers throw ArgumentException, so the first plate and first matrix
        /// are both 1. Note that matrixNum is stored as UMatrixIndex.
        /// </summary>
        internal ResultsForMatrixOfPlate(IEnumerable<IterationResult> results, int plateNum, int matrixNum, MatrixSnippet snippet) {
            if (matrixNum <= 0) {
                throw new System.ArgumentException("MatrixNum is 1-based");
            }
            if (plateNum <= 0) {
                throw new System.ArgumentException("PlateNum is 1-based");
            }
            this.Results = results;
            this.PlateNum = plateNum;
            this.UMatrixIndex = matrixNum;
            this.Snippet = snippet;
        }
    }
}
