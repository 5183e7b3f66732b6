/*
 * Holds one measurement operation read from the workbook: its parsed details, the data row block
 * where it starts, and any further cycle blocks appended later. Callers set the matrix name, unit,
 * container and order properties after construction. PlateKineticsComparer treats two operations
 * as equal only when both are kinetic plate-data operations with the same name, container index
 * and matrix name. The base parser uses it to drop duplicate plate operations.
 */
using System;
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx {
    internal class ImportOperation {
        public static IEqualityComparer<ImportOperation> PlateKineticsComparer { get; } = new Comparer();

        private readonly List<DataRows> _iterations = new List<DataRows>();

        public string MatrixName { get; set; }

        public OperationDetails Details { get; }

        public DataRows Start { get; }

        public string MeasurementUnit { get; set; }

        public bool IsPlateData { get; set; }

        public ContainerData ContainerData { get; set; } = ContainerData.Undefined;

        public IEnumerable<DataRows> Iterations => _iterations;

        public int ColumnIndex { get; set; }

        public int OperationOrder { get; set; }

        public ImportOperation(OperationDetails details, DataRows start) {
            Details = details ?? throw new ArgumentNullException(nameof(details));
            Start = start ?? throw new ArgumentNullException(nameof(start));

            // The start block is also the first iteration, so Iterations is never empty, and
            // AppendCycle adds later blocks after it in call order.
            _iterations.Add(start);
        }

        public void AppendCycle(DataRows dataRows) {
            _iterations.Add(dataRows);
        }

        public bool IsSameKineticMatrix(ImportOperation other) {
            // Only kinetic plate-data operations can match. If this operation is not both, the
            // result is false even when compared with itself, so the comparer never merges such
            // operations. Otherwise type, name, plate flag, container index and matrix name must
            // all agree.
            return Details.Type == MeasurementType.Kinetics &&
                    IsPlateData &&
                    other != null &&
                    Details.Type == other.Details.Type &&
                    Details.Name == other.Details.Name &&
                    IsPlateData == other.IsPlateData &&
                    ContainerData.Index == other.ContainerData.Index &&
                    MatrixName == other.MatrixName;
        }

        private class Comparer : IEqualityComparer<ImportOperation> {
            public bool Equals(ImportOperation x, ImportOperation y) {
                // A null x is never equal to anything, and IsSameKineticMatrix rejects a null y.
                return x?.IsSameKineticMatrix(y) ?? false;
            }

            public int GetHashCode(ImportOperation obj) {
                // The hash uses the name alone, which fits Equals because matching operations
                // always share Details.Name.
                return obj.Details.Name.GetHashCode();
            }
        }
    }
}
