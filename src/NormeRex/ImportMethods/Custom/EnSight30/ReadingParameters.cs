/*
 * Holds how a matrix was read: its matrix type, how kinetic iterations are handled, and any
 * spectral wavelength ranges.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Custom.EnSight30
{
	internal class ReadingParameters
	{
		/// <summary>
		/// Yields a Kinetics reading with the given handling and no spectral data.
		/// </summary>
		public static ReadingParameters CreateImagingKinetic(KineticHandling kineticHandling)
		{
			var createImagingKinetic = new ReadingParameters(MatrixType.Kinetics, KineticHandling.Undefined)
			{
				KineticHandling = kineticHandling
			};
			return createImagingKinetic;
		}

		public ReadingParameters(MatrixType type, KineticHandling kineticHandling = KineticHandling.Undefined, IEnumerable<WavelengthInfo> spectralData = null)
		{
			Type = type;
			KineticHandling = kineticHandling;
			// Copies the ranges into a new list, so a null argument gives an empty list rather
			// than null.
			SpectralData = new List<WavelengthInfo>(spectralData ?? Enumerable.Empty<WavelengthInfo>());
		}

		public MatrixType Type { get; }

		public KineticHandling KineticHandling { get; private set; }

		public List<WavelengthInfo> SpectralData { get; }
	}

	internal enum KineticHandling
	{
		Undefined,
		IterationsAsCycle,
		PlateIterationAsCycle,
		IterationLookupList
	}
}
