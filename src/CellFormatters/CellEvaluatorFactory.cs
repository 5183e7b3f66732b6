/*
 * Chooses a concrete evaluator from the matrix type and the Sample Table Replicates value in the
 * matrix's report-contents settings. Endpoint and numeric field matrices share one mapping, string
 * and text fields use a second, kinetics, spectral and z-focus scans use the XY mapping, and scan
 * matrices use the array mapping. A replicates value with no mapping throws NotSupportedException,
 * with a message naming the matrix and the setting. A matrix type or field type outside the
 * handled cases throws ArgumentOutOfRangeException.
 */
namespace CellFormatters
{
    using System;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.Analysis.CellEvaluation;
    using NormeRex.PlugIns;
    using SampleTableReplicates = NormeRex.Data.Xml.MatrixTransformAnalysisMatrixReportContentsSampleTableReplicates;

    internal class CellEvaluatorFactory
    {
        private readonly ICellEvaluatorContext context;

        public CellEvaluatorFactory(ICellEvaluatorContext context)
        {
            this.context = context ?? throw new ArgumentNullException("context");
        }

        private ICellEvaluatorContext Context => this.context;

        public CellEvaluatorBase CreateEvaluator(IMatrixFacade matrix, Int32 zContainerIndex)
        {
            if (matrix == null)
            {
                throw new ArgumentNullException("matrix");
            }
            // The setting is read once, before the type switch, and passed to whichever branch is
            // taken.
            var sampleTableReplicates = GetSampleTableReplicates(matrix);
            switch (matrix.Type)
            {
                case MatrixType.Endpoint:
                    return this.CreateEndpointEvaluator(matrix, zContainerIndex, sampleTableReplicates);
                case MatrixType.Field:
                    switch (matrix.FieldType)
                    {
                        case MatrixFieldType.Numeric:
                            return this.CreateEndpointEvaluator(matrix, zContainerIndex, sampleTableReplicates);
                        case MatrixFieldType.String:
                        case MatrixFieldType.Text:
                            return this.CreateFieldEvaluator(matrix, zContainerIndex, sampleTableReplicates);
                    }
                    // A field type other than numeric, string or text leaves the switch and
                    // reaches the ArgumentOutOfRangeException below.
                    break;
                case MatrixType.Kinetics:
                case MatrixType.Spectral:
                case MatrixType.ZFocusScan:
                    return this.CreateXYEvaluator(matrix, zContainerIndex, sampleTableReplicates);
                case MatrixType.Scan:
                    return this.CreateArrayEvaluator(matrix, zContainerIndex, sampleTableReplicates);
            }
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Average, List, First and VerifyAllEqual are accepted. Any other value, Distinct among
        /// them, throws.
        /// </summary>
        private CellEvaluatorBase CreateEndpointEvaluator(IMatrixFacade matrix, Int32 zContainerIndex, SampleTableReplicates sampleTableReplicates)
        {
            switch (sampleTableReplicates)
            {
                case SampleTableReplicates.Average:
                    return new SampleGroupCellEvaluator(this.Context, matrix, zContainerIndex);
                case SampleTableReplicates.List:
                    return new DefaultCellEvaluator(this.Context, matrix, zContainerIndex);
                case SampleTableReplicates.First:
                    return new FlaggedCellFormatter(this.Context, matrix, zContainerIndex);
                case SampleTableReplicates.VerifyAllEqual:
                    return new TransformingCellEvaluator(this.Context, matrix, zContainerIndex);
            }
            // Numeric fields also come through here, so the type name is "Numeric Field" for them
            // and "Endpoint" only for endpoint matrices.
            throw new NotSupportedException(this.GetUnsupportedMessage(matrix, sampleTableReplicates, matrix.Type != MatrixType.Endpoint ? "Numeric Field" : "Endpoint"));
        }

        /// <summary>
        /// Non-numeric fields have no option for pooling without spread. Average is
        /// therefore rejected here, even though endpoints accept it.
        /// </summary>
        private CellEvaluatorBase CreateFieldEvaluator(IMatrixFacade matrix, Int32 zContainerIndex, SampleTableReplicates sampleTableReplicates)
        {
            switch (sampleTableReplicates)
            {
                case SampleTableReplicates.List:
                    return new PlainCellEvaluator(this.Context, matrix, zContainerIndex);
                case SampleTableReplicates.First:
                    return new EmptyCellFormatter(this.Context, matrix, zContainerIndex);
                case SampleTableReplicates.VerifyAllEqual:
                    return new RowCellEvaluator(this.Context, matrix, zContainerIndex);
                case SampleTableReplicates.Distinct:
                    return new DistinctValueCellEvaluator(this.Context, matrix, zContainerIndex);
            }
            // Distinct is accepted here, though the endpoint mapping rejects it.
            throw new NotSupportedException(this.GetUnsupportedMessage(matrix, sampleTableReplicates, "Field"));
        }

        /// <summary>
        /// Only List and First are accepted. Every other value throws.
        /// </summary>
        private CellEvaluatorBase CreateXYEvaluator(IMatrixFacade matrix, Int32 zContainerIndex, SampleTableReplicates sampleTableReplicates)
        {
            if (sampleTableReplicates != SampleTableReplicates.List)
            {
                if (sampleTableReplicates == SampleTableReplicates.First)
                {
                    return new ConsistencyCheckedCellFormatter(this.Context, matrix, zContainerIndex);
                }
                // Only Average gets a hint, which points the user to an XY Replicates
                // Average transform; other settings get an empty suffix.
                throw new NotSupportedException(this.GetUnsupportedMessage(matrix, sampleTableReplicates, "XY") + AddHintIfNecessary(sampleTableReplicates));
            }
            return new IndexedCellEvaluator(this.Context, matrix, zContainerIndex);
        }

        /// <summary>
        /// Same accepted values as the XY mapping, but the error message carries no hint.
        /// </summary>
        private CellEvaluatorBase CreateArrayEvaluator(IMatrixFacade matrix, Int32 zContainerIndex, SampleTableReplicates sampleTableReplicates)
        {
            if (sampleTableReplicates != SampleTableReplicates.List)
            {
                if (sampleTableReplicates == SampleTableReplicates.First)
                {
                    return new DuplicateCheckedCellFormatter(this.Context, matrix, zContainerIndex);
                }
                throw new NotSupportedException(this.GetUnsupportedMessage(matrix, sampleTableReplicates, "Scan"));
            }
            return new PositionCellEvaluator(this.Context, matrix, zContainerIndex);
        }

        private static SampleTableReplicates GetSampleTableReplicates(IMatrixFacade matrix)
        {
            // Settings come from the facade on every call; nothing is cached here.
            return matrix.GetSettings().ReportContents.SampleTableReplicates;
        }

        private String GetUnsupportedMessage(IMatrixFacade matrix, SampleTableReplicates sampleTableReplicates, String matrixTypeName)
        {
            // Uses Id when Name is null. For a scan matrix named P1 with Average, the message
            // reads "The P1 matrix has Average selected for Sample Type Replicates. This is not
            // supported for Scan matrices."
            return String.Format("The {0} matrix has {1} selected for Sample Type Replicates. ", matrix.Name ?? matrix.Id, sampleTableReplicates) + String.Format("This is not supported for {0} matrices.", matrixTypeName);
        }

        private static String AddHintIfNecessary(SampleTableReplicates sampleTableReplicates)
        {
            if (sampleTableReplicates == SampleTableReplicates.Average)
            {
                return " Please change this setting and instead create an XY Replicates Average transform to compute replicate averages.";
            }
            return "";
        }
    }
}
