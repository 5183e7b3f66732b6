/*
 * Offers a list of output matrices to choose from and tracks the choice by its position in that
 * list. The list can be rebuilt from a new set of matrices while the chosen matrix is kept by id.
 * Index writes that arrive during a rebuild are ignored, so they neither change the selection nor
 * raise SelectedMatrixChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using NormeRex.Common;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.EditorControl.AnalysisExtensions;
using NormeRex.PlugIns;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal class MatrixSelectorViewModel : SourcedViewModelBase
    {
        /// <summary>
        /// Set only while InitMatrixCollection clears and refills the list, for example against a
        /// binding that writes back when the items change.
        /// </summary>
        private bool _suppressSelectedMatrixIndexChanged;

        private int _selectedMatrixIndex = -1;

        private readonly ObservableCollection<MatrixNodeViewModel> _availableMatrices = new ObservableCollection<MatrixNodeViewModel>();

        public MatrixSelectorViewModel(IDependencyContainer container, string matrixId, IEnumerable<OutputMatrix> matrices, bool isReadOnly) : base(container)
        {
            IsReadOnly = isReadOnly;

            InitMatrixCollection(matrices);
            SetSelectedMatrix(matrixId);
        }

        public int SelectedMatrixIndex
        {
            get
            {
                return _selectedMatrixIndex;
            }

            set
            {
                if (_suppressSelectedMatrixIndexChanged) return;
                
                Set(ref _selectedMatrixIndex, value);
                // Raised after every write that is not suppressed, even when the value did not
                // change.
                SelectedMatrixChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns null for -1. Any other index must lie inside the current list.
        /// </summary>
        public MatrixNodeViewModel SelectedMatrix => _selectedMatrixIndex > -1 ? _availableMatrices[_selectedMatrixIndex] : null;
        public event EventHandler SelectedMatrixChanged;

        public IEnumerable<MatrixNodeViewModel> AvailableMatrices => _availableMatrices;

        public bool IsReadOnly { get; }

        public void UpdateAvailableMatrices(IEnumerable<OutputMatrix> matrices)
        {
            var selectedMatrixId = SelectedMatrix?.Id ?? string.Empty;

            // Written to the field directly, so no change notification is raised. If the old id is
            // missing from the new list, the index stays -1.
            _selectedMatrixIndex = -1;
            InitMatrixCollection(matrices);
            SetSelectedMatrix(selectedMatrixId);
        }

        private void InitMatrixCollection(IEnumerable<OutputMatrix> availableMatrices)
        {
            _suppressSelectedMatrixIndexChanged = true;
            
            DisposeMatrices();
            _availableMatrices.Clear();

            // Nodes built here carry index -1 and are not field data. A null source gives an empty
            // list.
            var availableMatrixElements = availableMatrices?.Select(m => new MatrixNodeViewModel(Container, m.Id, m.Name, -1, false)) ?? Enumerable.Empty<MatrixNodeViewModel>();
            _availableMatrices.AddRange(availableMatrixElements);
            RaisePropertyChanged(() => AvailableMatrices);

            _suppressSelectedMatrixIndexChanged = false;
        }

        private void SetSelectedMatrix(string id)
        {
            // A null or empty id, or an id with no match, leaves the current index untouched. A
            // match raises PropertyChanged for SelectedMatrixIndex but does not raise
            // SelectedMatrixChanged.
            var index = string.IsNullOrEmpty(id) ? -1 : _availableMatrices.GetIndexOf(m => m.Id == id);
            if (index < 0) return;

            _selectedMatrixIndex = index;
            RaisePropertyChanged(() => SelectedMatrixIndex);
        }

        private void DisposeMatrices()
        {
            foreach (var node in _availableMatrices)
            {
                node.Dispose();
            }
        }

        /// <summary>
        /// Does nothing, so IsReadOnly stays the value given to the constructor.
        /// </summary>
        public override void SetIsReadOnly(bool isReadOnly)
        {
        }

        protected override void DisposeExecute()
        {
            DisposeMatrices();
        }
    }
}
