/*
 * Extends SupportedMeasurements with a plate count, and can turn back into a plain base instance
 * built from the same matrices.
 */
using System;
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Custom.EnSight20
{
    [Serializable]
    internal class SupportedMeasurementsEx : SupportedMeasurements
    {
        public int NumPlates { get; }
        /// <summary>
        /// Holds the array handed to the first constructor, so ToSupportedMeasurements can pass it
        /// on.
        /// </summary>
        private readonly Matrix[] _allMatrices;

        public SupportedMeasurementsEx(Matrix[] matrices, int width, int height, int numPlates, bool usePlexContainers = false, bool isRack = false) : base(matrices, width, height, usePlexContainers, isRack)
        {
            _allMatrices = matrices;
            NumPlates = numPlates;
        }

        /// <summary>
        /// Leaves NumPlates at 0 and _allMatrices unset.
        /// </summary>
        public SupportedMeasurementsEx(assay assay, MatrixTransformAnalysis matrixTransformAnalysis = null) : base(assay, matrixTransformAnalysis)
        {

        }

        public SupportedMeasurements ToSupportedMeasurements()
        {
            // The result carries no plate count.
            return new SupportedMeasurements(_allMatrices, Width, Height, UsePlexContainers, IsRack);
        }
    }
}
