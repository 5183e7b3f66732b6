/*
 * Wraps one DataPointReference as a bindable flag row. The static Create factory checks the
 * reference against the counts in a PropertyEditorExternalContext, returns null when any index is
 * out of range, and otherwise fills the display strings from that context. Setting Status through
 * its property raises FlagChanged with a FlagReference built from the wrapped reference. SetStatus
 * and SetMatrixId refresh the shown values without raising that event. IsSameReference lets
 * callers find the wrapper for a given reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.Analysis;

namespace ImportWizard
{
    /// <summary>
    /// Wrapper for input sample data to be processed and comminucated via view model
    /// </summary>
    internal class FlagViewModel : ViewModelBase
    {
        /// <summary>
        /// Coordinates of the flag, fixed at construction and read by SetMatrixId, IsSameReference
        /// and OnStatusChanged.
        /// </summary>
        private readonly DataPointReference _dataPointReference;
        private bool _status;
        private CoordinateMode _flagType;
        private string _positionId;
        private string _pointId;
        private string _containerId;
        private string _matrixId;

        /// <summary>
        /// Private, so instances come only from Create, after the reference has been checked
        /// against the context.
        /// </summary>
        private FlagViewModel(DataPointReference flag)
        {
            if (flag == null)
                throw new ArgumentNullException(nameof(flag));

            _dataPointReference = flag;
        }

        /// <summary>
        /// Flag is enabled/disabled (on/off)
        /// </summary>
        public bool Status
        {
            get => _status;
            set
            {
                // The field is assigned before OnStatusChanged runs, so the FlagReference passed
                // to handlers carries the new value.
                _status = value;
                OnStatusChanged();
                RaisePropertyChanged(() => Status);
            }
        }

        public CoordinateMode FlagType
        {
            get => _flagType;
            set
            {
                _flagType = value;
                RaisePropertyChanged(() => FlagType);
            }
        }

        /// <summary>
        /// String identifier of the position (ex: "1", "12", "I", "Standard")
        /// </summary>
        public string PositionId
        {
            get => _positionId;
            set
            {
                _positionId = value;
                RaisePropertyChanged(() => PositionId);
            }
        }

        /// <summary>
        /// String identifier of the data point in its position (ex: "1", "3")
        /// </summary>
        public string PointId
        {
            get => _pointId;
            set
            {
                _pointId = value;
                RaisePropertyChanged(() => PointId);
            }
        }

        /// <summary>
        /// Plate ID
        /// </summary>
        public string ContainerId
        {
            get => _containerId;
            set
            {
                _containerId = value;
                RaisePropertyChanged(() => ContainerId);
            }
        }

        /// <summary>
        /// Matrix ID
        /// </summary>
        public string MatrixId
        {
            get => _matrixId;
            set
            {
                _matrixId = value;
                RaisePropertyChanged(() => MatrixId);
            }
        }

        public event Action<FlagReference> FlagChanged;

        /// <summary>
        /// Create an instance, or return null if data point reference is missing in the given context
        /// </summary>
        /// <param name="dataPoint">Data point reference</param>
        /// <param name="context">Context external to the property editor</param>
        /// <returns>View model, or null if no data point at the given location</returns>
        public static FlagViewModel Create(DataPointReference dataPoint, PropertyEditorExternalContext context)
        {
            if (!HasDataPoint(dataPoint, context))
                return null;

            // Assigning Status here runs its setter, but no handler can be attached to FlagChanged
            // yet, so creating a view model raises no event.
            var viewModel = new FlagViewModel(dataPoint)
            {
                ContainerId = GetContainerId(dataPoint.Container, context),
                MatrixId = GetMatrixId(dataPoint.Matrix, context),
                PositionId = GetPositionId(dataPoint.Position, context),
                PointId = dataPoint.IsPosition ? "-" : (dataPoint.Point + 1).ToString(),
                FlagType = dataPoint.IsPosition ? CoordinateMode.Position : CoordinateMode.Point,
                Status = true
            };

            return viewModel;
        }

        /// <summary>
        /// Returns false when Container, Matrix or Position is not below its count. The matrix
        /// count is taken from context.Matrices when that list exists, else from NumMatrices.
        /// Example: with Matrices null and NumMatrices 4, Matrix 4 fails and Matrix 3 passes.
        /// </summary>
        private static bool HasDataPoint(DataPointReference location, PropertyEditorExternalContext context)
        {
            var containers = context.Containers;
            if (location.Container >= containers.NumContainers)
                return false;

            var matrixLength = context.Matrices?.Count ?? containers.NumMatrices;
            if (location.Matrix >= matrixLength)
                return false;

            if (location.Position >= containers.NumPositions)
                return false;

            return true;
        }

        private static string GetPositionId(int position, PropertyEditorExternalContext context) => context.Layout.GetPositionId(position);
        /// <summary>
        /// Uses the display name from context.Matrices, or "-" when the index is past its end or
        /// the entry is null. Without that list it reads NamesOfMatrices, where an index past the
        /// end yields null.
        /// </summary>
        private static string GetMatrixId(int matrix, PropertyEditorExternalContext context)
        {
            if (context.Matrices != null)
                return context.Matrices.ElementAtOrDefault(matrix)?.DisplayName ?? "-";
            return context.Containers.NamesOfMatrices.ElementAtOrDefault(matrix);
        }
        private static string GetContainerId(int index, PropertyEditorExternalContext context) => context.PlateIDs.ElementAtOrDefault(index);

        /// <summary>
        /// Refreshes the matrix label from a new name list, showing "-" when the stored matrix
        /// index has no entry, e.g. index 2 with two names.
        /// </summary>
        public void SetMatrixId(IReadOnlyList<string> names)
        {
            MatrixId = _dataPointReference.Matrix < names.Count ? names[_dataPointReference.Matrix] : "-";
        }

        /// <summary>
        /// Updates the shown status and notifies bindings without calling OnStatusChanged, so
        /// FlagChanged is not raised.
        /// </summary>
        public void SetStatus(bool status)
        {
            _status = status;
            RaisePropertyChanged(() => Status);
        }

        /// <summary>
        /// Two references match when all four coordinates are equal; Status plays no part.
        /// </summary>
        public bool IsSameReference(DataPointReference point)
        {
            return point.Container == _dataPointReference.Container &&
                   point.Matrix == _dataPointReference.Matrix &&
                   point.Position == _dataPointReference.Position &&
                   point.Point == _dataPointReference.Point;
        }

        private void OnStatusChanged()
        {
            FlagChanged?.Invoke(FlagReference.FromReference(_dataPointReference, Status));
        }
    }
}
