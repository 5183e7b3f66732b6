/*
 * Pairs a matrix snippet with the iteration results read for it, both stored exactly as given.
 */
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.EnSight30
{
	internal class MatrixResults
	{
		public MatrixSnippet Snippet { get; }
		public IEnumerable<IterationResult> Results { get; }

		public MatrixResults(MatrixSnippet snippet, IEnumerable<IterationResult> results)
		{
			Snippet = snippet;
			Results = results;
		}
	}
}
