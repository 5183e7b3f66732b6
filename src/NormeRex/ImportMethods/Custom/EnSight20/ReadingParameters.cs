/*
 * Describes how a matrix was read: its matrix type, how kinetic iterations are mapped, and any
 * wavelength scan ranges.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Custom.EnSight20
{
    internal enum KineticHandling
    {
        Undefined,
        IterationsAsCycle,
        PlateIterationAsCycle,
        IterationLookupList
    }

    internal class ReadingParameters
    {
        /// <summary>
        /// Builds a kinetics-type instance with an empty spectral list, and assigns the handling
        /// through the object initializer and the private setter.
        /// </summary>
        public static ReadingParameters CreateImagingKinetic(KineticHandling kineticHandling)
        {
            return new ReadingParameters(MatrixType.Kinetics)
            {
                KineticHandling = kineticHandling
            };
        }

        public ReadingParameters(MatrixType type, KineticHandling kineticHandling = KineticHandling.Undefined,
            IEnumerable<WavelengthInfo> spectralData = null)
        {
            Type = type;
            KineticHandling = kineticHandling;
            // Copies the given ranges into a new list, so a null argument gives an empty list
            // rather than a null property.
            SpectralData = new List<WavelengthInfo>(spectralData == null ? Enumerable.Empty<WavelengthInfo>() : spectralData);
        }

        public MatrixType Type { get; }
        public KineticHandling KineticHandling { get; private set; }

        public List<WavelengthInfo> SpectralData { get; }
    }
}
