/*
 * Picks a sample generator for a shape key in two steps. The shape type chooses a selector object,
 * and that selector resolves a generator from the fill direction. A new selector is built on every
 * call.
 */
using System;
using NormeRex.Layout.Sampling.Models;

namespace Core
{
	internal sealed class SampleAlgorithmFactory : ISampleGeneratorProvider
	{
		public SampleAlgorithmFactory()
		{
		}

		public ISampleGenerator GetSampleGenerator(ShapeKey shapeKey)
		{
			return this.CreateSelector(shapeKey.Type).Resolve(shapeKey.Direction);
		}

		private AlgorithmSelector CreateSelector(ShapeType type)
		{
			AlgorithmSelector result;
			// Rectangular, Line and None each get their own selector, and any other type value
			// throws ArgumentOutOfRangeException.
			switch (type)
			{
			case ShapeType.Rectangular:
				result = new MixedAlgorithmSelector();
				break;
			case ShapeType.Line:
				result = new DefaultAlgorithmSelector();
				break;
			case ShapeType.None:
				result = new AlternateAlgorithmSelector();
				break;
			default:
				throw new ArgumentOutOfRangeException("type", type, "Factory not found.");
			}
			return result;
		}
	}
}
