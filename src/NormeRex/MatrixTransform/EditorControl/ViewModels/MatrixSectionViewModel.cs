/*
 * Keeps the matrix tree of an editor section in step with the data hub and passes the current
 * selection on to a matrix configuration view model. Nodes are held in three fixed groups: raw,
 * calculated and field data. Each group is rebuilt from the hub on the UI thread at start-up and
 * whenever the configuration XML reloads. Hub add and remove events patch only the calculated
 * group. Every change to SelectedMatrix recomputes the selected names, ids, indexes and selection
 * type on the configuration view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using NormeRex.Common;
using NormeRex.Data.Helpers;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.EditorControl.AnalysisExtensions;
using NormeRex.MatrixTransform.EditorControl.Helpers;
using NormeRex.PlugIns;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal class MatrixSectionViewModel : SectionViewModelBase, IHasConfiguration
    {
        private ITreeNode _selectedMatrix;

        private readonly MatrixConfigurationViewModel _configurationViewModel;

        private bool _isReadOnly;

        /// <summary>
        /// The order is fixed because Raw, Calculated and FieldData read the groups at positions 0,
        /// 1 and 2.
        /// </summary>
        private readonly IList<IMatrixNodeCollection> _matrices = new List<IMatrixNodeCollection>
                                                                            {
                                                                                new MatrixNodeCollectionViewModel("Raw"),
                                                                                new MatrixNodeCollectionViewModel("Calculated"),
                                                                                new MatrixNodeCollectionViewModel("Field")
                                                                            };

        public MatrixSectionViewModel(IDependencyContainer container)
            : base(container)
        {
            _configurationViewModel = new MatrixConfigurationViewModel(Container);
        }

        /// <summary>
        /// Builds a new collection on every read and leaves out empty groups, so each change to the
        /// groups is followed by a RaisePropertyChanged for Matrices to make the view read it
        /// again.
        /// </summary>
        public ObservableCollection<IMatrixNodeCollection> Matrices => new ObservableCollection<IMatrixNodeCollection>(_matrices.Where(x => x.Children.Count > 0));

        public MatrixNodeCollectionViewModel Raw => (MatrixNodeCollectionViewModel)_matrices[0];

        public MatrixNodeCollectionViewModel Calculated => (MatrixNodeCollectionViewModel)_matrices[1];

        public MatrixNodeCollectionViewModel FieldData => (MatrixNodeCollectionViewModel)_matrices[2];

        public ITreeNode SelectedMatrix
        {
            get
            {
                return _selectedMatrix;
            }

            set
            {
                _selectedMatrix = value;
                // Assigning null still raises the change and recomputes the selection state, but
                // it leaves the configuration title as it was.
                RaisePropertyChanged(() => SelectedMatrix);

                if (_selectedMatrix != null)
                {
                    Configuration.SpecifiedTitle = _selectedMatrix.Name;
                }

                SelectionChanged();
            }
        }

        public ConfigurationViewModelBase Configuration => _configurationViewModel;

        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }

            private set
            {
                if (_isReadOnly == value) return;

                _isReadOnly = value;
                RaisePropertyChanged(() => IsReadOnly);
            }
        }

        public override void InitializeUncommonSettings()
        {
            // Detaching the handlers first means that calling this method again does not attach
            // them twice. An invalid hub XML hides the section and leaves it with no handlers and
            // no nodes.
            Hub.ConfigXmlReloaded -= HubOnConfigXmlReloaded;
            Hub.MatrixRemoved -= HubOnMatrixRemoved;
            Hub.MatrixAdded -= HubOnMatrixAdded;
            
            IsHidden = !Hub.IsXmlValid;
            if (IsHidden) return;

            UpdateMatricesFromDataHubOnUI();

            Hub.MatrixAdded += HubOnMatrixAdded;
            Hub.MatrixRemoved += HubOnMatrixRemoved;
            Hub.ConfigXmlReloaded += HubOnConfigXmlReloaded;
        }

        public override void SetIsReadOnly(bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
            _configurationViewModel.SetIsReadOnly(isReadOnly);
        }

        protected override void DisposeExecute()
        {
            Hub.MatrixAdded -= HubOnMatrixAdded;
            Hub.MatrixRemoved -= HubOnMatrixRemoved;
            Hub.ConfigXmlReloaded -= HubOnConfigXmlReloaded;
        }

        private void HubOnConfigXmlReloaded(object sender, EventArgs eventArgs)
        {
            UpdateMatricesFromDataHubOnUI();
        }

        private void HubOnMatrixAdded(object sender, MatrixAddedEventArgs e)
        {
            // Node indexes are global, with calculated matrices numbered after all raw ones. For
            // example, with 3 raw nodes and 2 calculated nodes, inserting at ZIndex 1 and
            // renumbering gives the calculated nodes indexes 3, 4 and 5.
            Calculated.Children.Insert(e.ZIndex, new MatrixNodeViewModel(Container, e.Id, e.Name, Raw.Children.Count + Calculated.Children.Count, false));
            foreach (var child in Calculated.Children)
            {
                var matrix = (MatrixNodeViewModel)child;
                matrix.Index = Calculated.Children.IndexOf(matrix) + Raw.Children.Count;
            }

            RaisePropertyChanged(() => Matrices);
        }

        private void HubOnMatrixRemoved(object sender, MatrixRemovedEventArgs e)
        {
            // The selection is cleared before the node is removed, so the configuration never
            // points at a disposed node.
            SelectedMatrix = null;

            var calculatedMatrix = Calculated.Children.OfType<IMatrixNode>().ToList();
            int indexOfMatrix = calculatedMatrix.GetIndexOf(m => m.Id == e.Id);
            // An id with no match in the calculated group leaves everything unchanged apart from
            // the cleared selection.
            if (indexOfMatrix < 0 || indexOfMatrix >= Calculated.Children.Count || Calculated.Children[indexOfMatrix] == null) return;

            ((MatrixNodeViewModel)Calculated.Children[indexOfMatrix])?.Dispose();
            Calculated.Children.RemoveAt(indexOfMatrix);

            foreach (var child in Calculated.Children)
            {
                var matrix = (MatrixNodeViewModel)child;
                matrix.Index = Calculated.Children.IndexOf(matrix) + Raw.Children.Count;
            }

            RaisePropertyChanged(() => Matrices);
        }

        /// <summary>
        /// Collects every node flagged IsSelected across all three groups. The named single item is
        /// SelectedMatrix when it is a matrix node, and otherwise the first flagged node.
        /// </summary>
        private void SelectionChanged()
        {
            var selectedMatrix = _matrices.SelectMany(x => x.Children).OfType<IMatrixNode>().Where(x => x.IsSelected).ToList();

            var firstOrSingle = SelectedMatrix as IMatrixNode ?? (selectedMatrix.Any() ? selectedMatrix.First() : null);
            var ids = selectedMatrix.Select(m => m.Id).ToArray();
            // Hub table indexes are filled in only for a multi-selection. With one flagged node or
            // none, the array is empty.
            if (selectedMatrix.Count > 1)
            {
                _configurationViewModel.SelectedIndexes = ids.Select(id => Hub.Matrices.GetIndexOf(m => m.Id == id)).ToArray();
            }
            else
            {
                _configurationViewModel.SelectedIndexes = new int[] { };
            }

            _configurationViewModel.MultiSelectionType = GetSelectionType(ids);
            _configurationViewModel.SelectedItemName = firstOrSingle?.Name ?? string.Empty;
            // Unlike the item name, the id comes only from SelectedMatrix, so SelectedRawIndex
            // follows SelectedMatrix and not the flagged nodes.
            _configurationViewModel.SelectedMatrixId = (SelectedMatrix as IMatrixNode)?.Id ?? string.Empty;

            _configurationViewModel.SelectedRawIndex = Hub.Model.Raw.GetIndexOf(m => m.Id == _configurationViewModel.SelectedMatrixId);
            _configurationViewModel.SelectedTableIndex = Hub.Matrices.GetIndexOf(m => m.Id == (firstOrSingle?.Id ?? string.Empty));
        }

        /// <summary>
        /// Returns None for no ids. For one id it combines the Single flags with bitwise OR, and
        /// for more ids the Multiple flags. Several flags can be set at once, each passed through
        /// TypeOrDefault with the result of its Has check.
        /// </summary>
        private MatrixGroupType GetSelectionType(IReadOnlyList<string> matrixIds)
        {
            if (!matrixIds.Any()) return MatrixGroupType.None;

            if (matrixIds.Count == 1)
            {
                return TypeOrDefault(MatrixGroupType.SingleEndpoint, HasEndpoint(matrixIds)) |
                       TypeOrDefault(MatrixGroupType.SingleKineticOrScan, HasKineticOrScan(matrixIds)) |
                       TypeOrDefault(MatrixGroupType.SingleFieldNumeric, HasNumericField(matrixIds)) |
                       TypeOrDefault(MatrixGroupType.SingleFieldString, HasStringField(matrixIds));
            }

            return TypeOrDefault(MatrixGroupType.MultipleEndpoint, HasEndpointLike(matrixIds)) |
                   TypeOrDefault(MatrixGroupType.MultipleKineticOrScan, HasKineticOrScan(matrixIds)) |
                   TypeOrDefault(MatrixGroupType.MultipleField, HasStringField(matrixIds));
        }

        private void UpdateMatricesFromDataHubOnUI()
        {
            // MvvmLight runs the update at once when called on the UI thread and otherwise queues
            // it to the dispatcher.
            DispatcherHelper.CheckBeginInvokeOnUI(UpdateMatricesFromDataHub);
        }

        private void UpdateMatricesFromDataHub()
        {
            // Read before the rebuild, because the rebuild disposes and replaces every node.
            var currenctRaw = _configurationViewModel.SelectedRawIndex; // in case row was moved around, keep the selection
            
            // Raw must be rebuilt first, because the calculated indexes are offset by the new raw
            // count. Field nodes are numbered from 0 of their own and flagged as field data.
            UpdateMatrixGroup(Raw.Children, Hub.RawMatrices, (m, i) => new MatrixNodeViewModel(Container, m.Id, m.Name, i, false));
            UpdateMatrixGroup(Calculated.Children, Hub.CalculatedMatrices, (m, i) => new MatrixNodeViewModel(Container, m.Id, m.Name, Raw.Children.Count + i, false));
            UpdateMatrixGroup(FieldData.Children, Hub.FieldData, (m, i) => new MatrixNodeViewModel(Container, m.Id, m.Name, i, true));

            RaisePropertyChanged(() => Matrices);

            // A saved raw position that still exists after the rebuild takes priority, and the
            // node now at that position is flagged selected.
            if (currenctRaw > -1)
            {
                if (currenctRaw < Raw.Children.Count)
                {
                    var matrix = (MatrixNodeViewModel)Raw.Children[currenctRaw];
                    matrix.IsSelected = true;
                    return;
                }
            }

            // Otherwise the calculated node is flagged selected only when SelectedMatrix is found
            // again in the rebuilt calculated group.
            var selectedMatrix = SelectedMatrix as IMatrixNode;
            if (selectedMatrix == null) return;

            var indexOfMatrix = Calculated.Children.IndexOf(selectedMatrix);
            if (indexOfMatrix <= -1) return;
            if (indexOfMatrix >= Calculated.Children.Count) return;

            var selectMatrix = (MatrixNodeViewModel)Calculated.Children[indexOfMatrix];
            selectMatrix.IsSelected = true;
        }

        /// <summary>
        /// A null group does nothing. Otherwise the old nodes are disposed and cleared before
        /// adding, and a null source leaves the group empty. The selector receives each element and
        /// its position in the sequence.
        /// </summary>
        private void UpdateMatrixGroup<T>(ObservableCollection<ITreeNode> matrixGroup, IEnumerable<T> matrices, Func<T, int, MatrixNodeViewModel> matrixElementSelector)
            where T : new()
        {
            if (matrixGroup == null) return;
            DisposeAndClearMatrixGroup(matrixGroup);

            if (matrices == null) return;
            matrixGroup.AddRange(matrices.Select(matrixElementSelector));
        }

        private void DisposeAndClearMatrixGroup(ObservableCollection<ITreeNode> matrixGroup)
        {
            // Every child must be a MatrixNodeViewModel, because any other ITreeNode makes the
            // cast throw.
            foreach (var child in matrixGroup)
            {
                ((MatrixNodeViewModel)child).Dispose();
            }

            matrixGroup.Clear();
        }
    }
}
