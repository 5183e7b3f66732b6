/*
 * Operation parser variant that builds every operation during the Well request: the Plate request
 * returns nothing, and the Well request combines plate and well nodes through
 * OperationSequenceBuilder. Operations are ordered by their own OperationOrder. Each takes its
 * measurement unit from the declaration with the same order number. Each is parsed with a matrix
 * parser chosen by measurement type.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns.Logging;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx {
    internal class OperationParser45 : OperationParserBase {
        public OperationParser45(NodeWorkbook workbook, ILog log) : base(workbook, log) { }

        protected override List<ImportOperation> GetImportOperations(WorksheetType type) {
            var importOperations = GetImportOperationsImpl(type);
            ApplyMeasurementsUnits(importOperations);

            return importOperations;
        }

        /// <summary>
        /// Sorts by the operation's own order number instead of by the base class's index of the
        /// matching declaration.
        /// </summary>
        protected override int GetSortingOrder(ImportOperation operation) {
            return operation.OperationOrder;
        }

        /// <summary>
        /// Types not listed return null, and the base class then produces no matrix for that
        /// operation.
        /// </summary>
        protected override MatrixParserMethod GetMatrixParser(MeasurementType measurementType) {
            switch (measurementType) {
                case MeasurementType.EndPoint:
                    return MatrixParser.ParseEndpointMatrixList;
                case MeasurementType.Kinetics:
                    return MatrixParser.ParseKineticCanBeOnPlate;
                case MeasurementType.Spectrum:
                    return MatrixParser.ParseSpectrumCanBeEndpointMatrix;
                case MeasurementType.ZFocusScan:
                    return MatrixParser.ParseSpectrumMatrixWithoutShift;
                case MeasurementType.Scan:
                    return MatrixParser.ParseScanMatrix;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Kinetics, EndPoint and Scan are accepted from either sheet, which lifts the base rule
        /// that EndPoint must be plate data. Spectrum and Z-focus scan still follow the base rule
        /// of well data only.
        /// </summary>
        protected override bool IsSupported(ImportOperation operation) {
            return operation.Details.Type == MeasurementType.Kinetics ||
                    operation.Details.Type == MeasurementType.EndPoint ||
                    operation.Details.Type == MeasurementType.Scan ||
                    base.IsSupported(operation);
        }

        private void ApplyMeasurementsUnits(IReadOnlyCollection<ImportOperation> importOperations) {
            foreach (ImportOperation importOperation in importOperations) {
                // Matches by declaration Order, not by position; with no match the operation's
                // unit is left as it was.
                var operationDeclaration = Declarations.FirstOrDefault(d => d.Order == importOperation.OperationOrder);

                if (operationDeclaration != null) {
                    importOperation.MeasurementUnit = operationDeclaration.Properties.MeasurementUnit;
                }
            }
        }

        private List<ImportOperation> GetImportOperationsImpl(WorksheetType type) {
            // Plate requests get an empty list because the Well request already reads the plate
            // nodes, so the base class's plate deduplication has nothing to act on.
            return type != WorksheetType.Well ?
                    new List<ImportOperation>() :
                    EnumerateOperations().ToList();
        }

        private IEnumerable<ImportOperation> EnumerateOperations() {
            var operations = OperationSequenceBuilder.Build(ReadPlateNodes(), ReadWellNodes());

            return operations;
        }
    }
}
