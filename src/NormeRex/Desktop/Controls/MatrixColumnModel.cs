/*
 * Editing model for a matrix column. The constructor lists every matrix in the context as a
 * selectable option, and fixed tables supply XY and scan display options. Choosing a matrix looks
 * up its matrix type, which drives IsKinetic and IsScan. Views read and set each choice by index,
 * GetDataModel turns the current selections into a MatrixColumn, and Clone rebuilds a model from
 * that result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.PropertyGrid;
using NormeRex.PlugIns.Validation;

namespace NormeRex.Desktop.Controls
{
    internal partial class MatrixColumnModel : ContainerBasedColumnModelBase<MatrixColumn>
    {
        /// <summary>
        /// Fixed option tables shared by all instances; the index properties map positions in these
        /// arrays to options, so their order defines which option an index selects.
        /// </summary>
        private static readonly Selectable<XYDataDisplayType>[] _xyDisplayTypes = {
            new Selectable<XYDataDisplayType>(XYDataDisplayType.ThumbPlot, "Thumb"),
            new Selectable<XYDataDisplayType>(XYDataDisplayType.YOnly, "Y Values"),
            new Selectable<XYDataDisplayType>(XYDataDisplayType.XYPairs, "X and Y Values"),
            new Selectable<XYDataDisplayType>(XYDataDisplayType.YOnlyIndexed, "Index and Y Values")};

        private static readonly Selectable<ScanDataDisplayType>[] _scanDisplayTypes = {
            new Selectable<ScanDataDisplayType>(ScanDataDisplayType.ThumbPlot, "Thumb"),
            new Selectable<ScanDataDisplayType>(ScanDataDisplayType.Plurals, "Values List"),
            new Selectable<ScanDataDisplayType>(ScanDataDisplayType.Lined, "Values Arranged")};

        private readonly List<ISelectableValue> _matrices;
        private ISelectableValue _selectedMatrix;


        /// <summary>
        /// Setting SelectedMatrix here also derives the matrix type. Notifications raised during
        /// construction reach no observer, since none can be subscribed yet. Both display types
        /// start at their first option, Thumb.
        /// </summary>
        private MatrixColumnModel(IProtocolContext context, int? containerId) : base(context, containerId) {
            _matrices = GetSelectableMatrices(_ => true).ToList();

            SelectedMatrix = _matrices.FirstOrDefault();

            SelectedXYDisplayType = _xyDisplayTypes.FirstOrDefault();
            SelectedScanDisplayType = _scanDisplayTypes.FirstOrDefault();
        }

        private MatrixColumn OriginalModel { get; }


        public IEnumerable<ISelectableBase> Matrices => _matrices;

        public int SelectedMatrixIndex {
            get => _matrices.IndexOf(SelectedMatrix);
            set {
                // Out-of-range indexes, including -1, are ignored and leave the selection
                // unchanged.
                if (value < 0 || value >= _matrices.Count) return;
                SelectedMatrix = _matrices[value];
                RaisePropertyChanged(nameof(SelectedMatrixIndex));
            }
        }

        public ISelectableValue SelectedMatrix {
            get => _selectedMatrix;
            set {
                // The same reference counts as no change, so nothing is recomputed or raised.
                if (_selectedMatrix == value) return;

                _selectedMatrix = value;
                // Updated before the notifications, so IsKinetic and IsScan already return values
                // for the new matrix when a view queries them.
                SelectedMatrixType = GetMatrixType();

                RaisePropertyChanged(nameof(DisplayName));
                RaisePropertyChanged(nameof(IsKinetic));
                RaisePropertyChanged(nameof(IsScan));
            }
        }

        private MatrixType SelectedMatrixType { get; set; }

        private string MatrixId => SelectedMatrix?.Value;

        public bool IsKinetic => SelectedMatrixType.IsKinetic();

        public IEnumerable<ISelectableBase> XYDisplayTypes => _xyDisplayTypes;

        public int SelectedXYDisplayTypeIndex {
            get => Array.IndexOf(_xyDisplayTypes, SelectedXYDisplayType);
            set {
                if (value < 0 || value >= _xyDisplayTypes.Length) return;
                SelectedXYDisplayType = _xyDisplayTypes[value];
            }
        }

        private Selectable<XYDataDisplayType> SelectedXYDisplayType { get; set; }

        public bool IsScan => SelectedMatrixType == MatrixType.Scan;

        public IEnumerable<ISelectableBase> ScanDisplayTypes => _scanDisplayTypes;

        public int SelectedScanDisplayTypeIndex {
            get => Array.IndexOf(_scanDisplayTypes, SelectedScanDisplayType);
            set {
                if (value < 0 || value >= _scanDisplayTypes.Length) return;
                SelectedScanDisplayType = _scanDisplayTypes[value];
            }
        }

        private Selectable<ScanDataDisplayType> SelectedScanDisplayType { get; set; }

        public override ColumnType ColumnType => ColumnType.Matrix;

        protected override string DefaultDisplayName => $"{ColumnType} - {SelectedMatrix?.DisplayName}{GetContainerSuffix()}";

        private string GetContainerSuffix() {
            return GetContainerSuffix(SelectedContainerId);
        }


        private MatrixType GetMatrixType() {
            // An unset id, or one absent from the collection, falls back to FullMicroscopy, so
            // IsScan is false in that case.
            var matrix = SelectedMatrix?.Value != null && MatrixCollection.Contains(SelectedMatrix?.Value)
                                  ? MatrixCollection[SelectedMatrix?.Value]
                                  : null;

            return matrix?.Type ?? MatrixType.FullMicroscopy;
        }


        public override ValidationResult Validate() {

            // A null selection occurs when the collection held no matrices. The message quotes the
            // MatrixId of OriginalModel, which is blank when OriginalModel is null.
            return SelectedMatrix == null
                       ? ValidationResult.Failed("The specified matrix id " + OriginalModel?.MatrixId + " is not correct.")
                       : ValidationResult.Success();
        }

        public override MatrixColumn GetDataModel() {
            // Container values of zero or less are written with ContainerSpecified false; a
            // selected value of 3 gives Container 3 and ContainerSpecified true.
            return new MatrixColumn() {
                Name = Name,
                MatrixId = MatrixId,
                ContainerSpecified = SelectedContainerId.Value > 0,
                Container = SelectedContainerId.Value,

                XYData = SelectedXYDisplayType.Value,
                ScanData = SelectedScanDisplayType.Value
            };
        }

        public override IColumnModel Clone() {
            // Copies by converting the current selections to a MatrixColumn and building a new
            // model from it with the same context.
            return new MatrixColumnModel(GetDataModel(), Context);
        }
    }
}
