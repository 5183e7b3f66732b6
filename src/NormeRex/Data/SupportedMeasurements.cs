/*
 * Describes the measurements a plate layout supports: its width and height, plex-container and
 * rack flags, and its matrices, split on construction into numeric and field matrices while the
 * full array stays available through GetAllMatrices. Instances are not changed after construction
 * and come either from an assay, optionally expanded by a matrix transform analysis, or from
 * factory methods that build synthetic matrix sets for a given size.
 */
using NormeRex.Data.Xml;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Data
{
    [Serializable]
    public class SupportedMeasurements
    {
        readonly Matrix[] _matrices; 
        
        /// <summary>
        /// Stores the array reference itself, so GetAllMatrices returns the caller's array; a null
        /// array throws before any property is set.
        /// </summary>
        public SupportedMeasurements(Matrix[] matrices, int width, int height, bool usePlexContainers = false, bool isRack = false)
        {
            _matrices = matrices ?? throw new ArgumentNullException(nameof(matrices));
            Matrices = matrices.GetNumericMatrices();
            FieldMatrices = matrices.GetFieldMatrices();
            Width = width;
            Height = height;
            UsePlexContainers = usePlexContainers;
            IsRack = isRack;
        }

        /// <summary>
        /// A null assay and an assay without Layouts both raise ArgumentNullException for assay.
        /// </summary>
        public SupportedMeasurements(assay assay, MatrixTransformAnalysis matrixTransformAnalysis = null)
        {
            if (assay?.Layouts == null)
                throw new ArgumentNullException(nameof(assay));
            Width = assay.Layouts.Width;
            Height = assay.Layouts.Height;
            // Plex handling needs both the specified flag and the ByPlex value; an unset field
            // counts as not by plex.
            UsePlexContainers = assay.containerSampleHandlingSpecified && assay.containerSampleHandling == assayContainerSampleHandling.ByPlex;
            IsRack = assay.Layouts.Type == assayLayoutsType.Rack;

            // With a transform analysis the matrices come from its GetAllMatrices over the assay
            // measurements; without one, the assay measurements are used as they are.
            _matrices = matrixTransformAnalysis?.GetAllMatrices(assay.Measurements).ToArray() ?? assay.Measurements;

            Matrices = _matrices.GetNumericMatrices();
            FieldMatrices = _matrices.GetFieldMatrices();
        }
        
        public static SupportedMeasurements GetParamLayoutMeasurements(int width, int height, bool usePlexContainers = false, bool isRack = false)
        {
            var matrices = new Matrix[1];
            // A single endpoint matrix with Id and Name Raw and unrestricted formatting.
            matrices[0] = new Matrix()
                              {
                                  Id = "Raw",
                                  Name = "Raw",
                                  Type = MatrixType.Endpoint,
                                  NumericalFormatting = new MatrixNumericalFormatting()
                                                            {
                                                                Type = MatrixNumericalFormattingType.All
                                                            }
                              };
            return new SupportedMeasurements(matrices, width, height, usePlexContainers, isRack);
        }

        /// <summary>
        /// No measurements: no matrices and no wells, as a failed content validation reports.
        /// </summary>
        public static SupportedMeasurements None => new SupportedMeasurements(Array.Empty<Matrix>(), 0, 0);

        /// <summary>
        /// Unlike None, keeps the real dimensions while listing no matrices.
        /// </summary>
        public static SupportedMeasurements GetUnrestricted(int width, int height, bool usePlexContainers, bool isRack = false)
        {
            return new SupportedMeasurements(Array.Empty<Matrix>(), width, height, usePlexContainers, isRack);
        }

        [Obsolete("https://issues.example/desktop-analysis/issues/1508#issuecomment-482064442")]
        public static SupportedMeasurements GetUnifiedMeasurements(assayMatrixType matrixType, int numberOfMatrices, int width, int height, assayMatrixXAxisType xAxisType = assayMatrixXAxisType.Cycle)
        {
            // Casts the schema enums to the model enums by numeric value, so both must keep
            // matching underlying values.
            return GetUnifiedMeasurements((MatrixType)matrixType, numberOfMatrices, width, height, (AxisType)xAxisType);
        }

        public static SupportedMeasurements GetUnifiedMeasurements(MatrixType matrixType, int numberOfMatrices, int width, int height, AxisType xAxisType = AxisType.Cycle)
        {
            return GetUnifiedMeasurements(matrixType, numberOfMatrices, width, height, false, xAxisType);
        }
        

        public static SupportedMeasurements GetUnifiedMeasurements(MatrixType matrixType, int numberOfMatrices, int width, int height, bool usePlexContainers, AxisType xAxisType = AxisType.Cycle, bool isRack = false)
        {
            if (numberOfMatrices < 1)
                throw new ArgumentException("A positive value was expected.", nameof(numberOfMatrices));
            // Enumerable.Repeat yields the same Matrix instance each time, so for 3 matrices the
            // array holds three references to one object and a change to one shows in all.
            IEnumerable<Matrix> matrices = Enumerable.Repeat(new Matrix()
            {
                Type = matrixType,
                XAxisTypeSpecified = true,
                XAxisType = xAxisType
            }, numberOfMatrices);

            return new SupportedMeasurements(matrices.ToArray(), width, height, usePlexContainers, isRack);
        }

        public int Width { get; }
        public int Height { get; }
        public bool UsePlexContainers { get; }
        public bool IsRack { get; }
        public Matrix[] Matrices { get; }
        public Matrix[] FieldMatrices { get; }
        public Matrix[] GetAllMatrices() { return _matrices; }

        public override string ToString() => this.GetDescription();
    }
}
