/*
 * Abstract base for sample generators, where each subclass turns a sample block into a sequence of
 * grid positions.
 */
using System.Collections.Generic;
using NormeRex.Layout.Sampling.Models;

namespace Core
{
	internal abstract class SampleAlgorithm : ISampleGenerator
	{
		protected SampleAlgorithm()
		{
		}

		public abstract IEnumerable<IGridPosition> GenerateSamples(ISampleBlock block);
	}
}
