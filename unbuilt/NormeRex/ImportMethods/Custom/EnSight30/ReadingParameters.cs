/*
 * Describes how a matrix was read: its assay matrix type, how kinetic iterations are mapped, and
 * any spectral wavelength ranges. KineticHandling defaults to Undefined unless given explicitly or
 * set by the imaging factory.
 */
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.ImportMethods.Custom.EnSight30 {
    enum KineticHandling {
        Undefined,
        IterationsAsCycle,
        PlateIterationAsCycle,
        IterationLookupList,
    }

    internal class ReadingParameters {
        public static ReadingParameters CreateImagingKinetic(KineticHandling kineticHandling) {
            // The object initializer runs after the constructor, so the supplied handling replaces
            // the Undefined default.
            return new ReadingParameters(NormeRex.Data.Xml.assayMatrixType.kinetic) { KineticHandling = kineticHandling };
        }
        public ReadingParameters(
            NormeRex.Data.Xml.assayMatrixType type,
            KineticHandling kineticHandling = KineticHandling.Undefined,
            IEnumerable<WavelengthInfo> spectralData = null
            )
        {
            this.Type = type;
            this.KineticHandling = kineticHandling;
            // The sequence is copied into a new list, so a null argument becomes an empty list and
            // SpectralData is never null.
            this.SpectralData = new List<WavelengthInfo>(spectralData ?? Enumerable.Empty<WavelengthInfo>());
        }
        public NormeRex.Data.Xml.assayMatrixType Type { get; }
        /// <summary>
        /// The private setter is used only by the factory's initializer.
        /// </summary>
        public KineticHandling KineticHandling { get; private set; }
        public List<WavelengthInfo> SpectralData { get; }
    }
}
