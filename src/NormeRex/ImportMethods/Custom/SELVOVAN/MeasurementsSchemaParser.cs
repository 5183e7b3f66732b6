/*
 * Describes the matrices an import will hold so the schema matches what DataParser builds for the
 * same properties. Endpoint gives one matrix, dual endpoint gives two, and kinetics gives one. The
 * kinetics matrix is typed spectral, with a nanometre wavelength axis, when the first block label
 * is a wavelength. Each matrix is formatted to six decimal places, and the plate size comes from
 * the properties.
 */
using System;
using Aspose.Cells;
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Custom.SELVOVAN
{
    internal class MeasurementsSchemaParser : ParserBase
    {
        public MeasurementsSchemaParser(Worksheet worksheet) : base(worksheet)
        { }

        public SupportedMeasurements GetSchema(MeasurementsProperties properties)
            => new SupportedMeasurements(
                GetMatrices(properties),
                properties.Width, properties.Height, false, false);

        private Matrix[] GetMatrices(MeasurementsProperties properties)
        {
            // An unsupported count combination throws NotSupportedException rather than returning
            // an empty schema.
            switch (properties.GetStructure())
            {
                case KnownStructure.Endpoint:
                    return GetSingleEndpoint();
                case KnownStructure.DualEndpoint:
                    return GetDualEndpoint();
                case KnownStructure.Kinetics:
                    // Multichannel files whose blocks are labelled with a wavelength are spectral;
                    // others are indexed by channel, cycle or interval, as DataParser reads them.
                    return properties.Channels > 1 && HasWavelength() ? GetSpectral() : GetIndexedKinetics();
                default:
                    throw new NotSupportedException("The given number of channels and cycles/intervals is not supported.");
            }
        }

        private Matrix[] GetIndexedKinetics()
            => new[]
            {
                GetMatrix("Raw", MatrixType.Kinetics)
            };

        private Matrix[] GetSpectral()
        {
            // The x values DataParser stores for these blocks are the numbers taken from the block
            // labels, which here are in nanometres.
            var matrix = GetMatrix("Raw", MatrixType.Spectral);
            matrix.Axes = new[] { new MatrixAxis() { Units = "nm", Name = "Wavelength", Type = AxisType.Spectral, TypeSpecified = true } };
            return new[] { matrix };
        }

        /// <summary>
        /// Row 5, where DataParser starts, is the first block label row when no blank lines come
        /// before it.
        /// </summary>
        private bool HasWavelength()
            => ParseWavelength(5) != null;

        /// <summary>
        /// Two ids, one per block, in the same order as the two matrices CreateDualEndpoint builds.
        /// </summary>
        private Matrix[] GetDualEndpoint()
            => new[]
            {
                GetMatrix("Raw1"),
                GetMatrix("Raw2")
            };

        private Matrix[] GetSingleEndpoint()
            => new[]
            {
                GetMatrix("Raw")
            };

        private Matrix GetMatrix(
                string id,
                MatrixType type = MatrixType.Endpoint)
            => new Matrix()
            {
                Id = id,
                Type = type,
                NumericalFormatting = GetFormatting()
            };

        /// <summary>
        /// A new instance per matrix, so no two matrices share one formatting object.
        /// </summary>
        private MatrixNumericalFormatting GetFormatting()
            => new MatrixNumericalFormatting() { Type = MatrixNumericalFormattingType.DecimalPlaces, Precision = 6 };
    }
}
