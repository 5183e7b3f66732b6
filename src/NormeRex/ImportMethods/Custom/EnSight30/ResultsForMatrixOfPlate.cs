/*
 * Ties one plate's iteration results for one matrix to that matrix's snippet, and rejects plate or
 * matrix numbers below 1.
 */
using System;
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.EnSight30
{
	internal class ResultsForMatrixOfPlate
	{
		internal int PlateNum { get; }
		internal int UMatrixIndex { get; }
		public MatrixSnippet Snippet { get; }
		internal IEnumerable<IterationResult> Results { get; }

		internal ResultsForMatrixOfPlate(IEnumerable<IterationResult> results, int plateNum, int matrixNum, MatrixSnippet snippet)
		{
			// The matrix number is checked first, so when both numbers are invalid the matrix
			// message is the one thrown.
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
