/*
 * Keeps one editable plate layout and turns each editing gesture into a change to that layout, an
 * entry in the undo history and an event for the view. A LayoutEditorModel holds the layout and
 * the current container; LayoutHistory stores the recorded actions; ContainerList holds the list
 * items and handles drag-and-drop; PreviewState holds the fill preview. Editing methods change the
 * model, record an action through RecordAction, and then raise a matching event, because the view
 * model sends its results out only through events. Erasing needs BackupContainerForErase before
 * CommitEraseChanges, and a fill preview runs from BeginPreview through UpdatePreview or
 * RefreshPreview to EndPreview or CancelPreview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using GongSolutions.Wpf.DragDrop;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;

namespace App.Interop
{
    internal class LayoutEditorViewModel : ViewModelBase
    {
        #region Events
        /// <summary>
        /// The view model returns no results to the view directly: each state change is reported
        /// through one of these events, so a view that does not subscribe gets no updates.
        /// </summary>
        public event EventHandler<LayoutEditorPopulationEventArgs> PopulationChanged;
        public event EventHandler<LayoutEventArgs> LayoutChanged;
        public event EventHandler<LayoutEventArgs> LayoutSet;
        public event EventHandler PositionsCleared;
        public event EventHandler<SamplesChangedEventArgs> SampleChanged;
        public event EventHandler<ValidationErrorsEventArgs> ValidationResultsChanged;
        public event EventHandler<FlagEventArgs> AllContainersUsedChanged;
        public event EventHandler<FlagEventArgs> CurrentContainerUsedChanged;
        public event EventHandler<ContainerEventArgs> ContainerAdded;
        public event EventHandler ContainerDuplicated;
        public event EventHandler<ContainerEventArgs> CurrentContainerChanged;
        public event EventHandler<MaxSampleCountEventArgs> NumPositionsChanged;
        public event EventHandler<SampleTypesEventArgs> SampleTypesChanged;
        public event EventHandler<UndoRedoEventArgs> UndoStateChanged;
        public event EventHandler<UndoRedoEventArgs> RedoStateChanged;
        public event EventHandler<UndoRedoEventArgs> ActionRecorded;
        public event EventHandler<UndoRedoEventArgs> HistoryCleared;
        public event EventHandler ContainerRemoved;
        public event EventHandler<ContainerUiEventArgs> ContainersChanged;
        public event EventHandler<SampleTypeEventArgs> SampleTypeSelected;
        public event EventHandler PreviewCommitted;
        public event EventHandler<SamplesChangedEventArgs> PreviewStarted;
        public event EventHandler<SamplesChangedEventArgs> PreviewUpdated;
        public event EventHandler<GroupEventArgs> SuggestedGroupChanged;
        #endregion
        #region Fields

        /// <summary>
        /// Owns the user layout and the current container index, which almost every public method
        /// reads.
        /// </summary>
        private readonly LayoutEditorModel _model;
        private readonly SampleTypeList _sampleTypeList;
        /// <summary>
        /// Receives every action passed to RecordAction; its CanUndo and CanRedo flags go into each
        /// undo/redo event.
        /// </summary>
        private readonly LayoutHistory _history;
        private readonly ContainerList _containerList;
        private readonly PreviewState _preview;
        /// <summary>
        /// One instance is passed to every ContainerListItem that ApplyCurveSettings creates, so
        /// DisableEditing changes the options object those items were built with.
        /// </summary>
        readonly ContainerListItem.EditOptions _editOptions = new ContainerListItem.EditOptions();
        #endregion

        /// <summary>
        /// Subscribes to list moves, so a drag-and-drop reorder also reorders the model's
        /// containers. The curve subscription is to a static event, so it receives curve changes
        /// from every ContainerListItem.
        /// </summary>
        public LayoutEditorViewModel()
        {
            _model = new LayoutEditorModel();
            _sampleTypeList = new SampleTypeList();
            _history = new LayoutHistory();
            _containerList = new ContainerList();
            _preview = new PreviewState();
            _containerList.ContainerMoved += OnContainerMoved;
            ContainerListItem.CurveChanged += OnCurveChanged;
        }

        #region Public Methods

        public void SetPopulation(LayoutEditorPopulation population)
        {
            _model.SetLayoutEditorPopulation(population);
            PopulationChanged?.Invoke(this, new LayoutEditorPopulationEventArgs(population));
        }

        /// <summary>
        /// Stores the given layout in the model before raising LayoutSet, so handlers of that event
        /// see the new layout.
        /// </summary>
        public void SetLayout(Layout layout)
        {
            _model.SetUserLayout(layout);
            LayoutSet?.Invoke(this, new LayoutEventArgs(layout));
        }

        /// <summary>
        /// Rebuilds the assay layouts from the population, takes the one named by
        /// population.Default and converts it. It copies its sample types, size and containers into
        /// a new Layout whose multiple-plate flag comes from the population. The model's user
        /// layout is left as it is; only LayoutChanged carries the result.
        /// </summary>
        public void ResetToDefault(LayoutEditorPopulation population)
        {
            _model.BuildAssayLayouts(population);
            Layout layout = LayoutDetailsFactory.ToLayoutDetails(UserLayoutHelpers.GetUserLayout(_model.AssayLayouts, population.Default), 0);
            Layout layout2 = new Layout(layout.SampleTypes, layout.Width, layout.Height, layout.Containers, population.IsMultiple);
            LayoutChanged?.Invoke(this, new LayoutEventArgs(layout2));
        }

        public int GetCurrentContainer()
        {
            return _model.CurrentContainer;
        }

        public bool HasMultiplePlates()
        {
            return _model.IsMultiPlate;
        }

        /// <summary>
        /// Records each position's old value, read before it is overwritten, paired with an unused
        /// sample, so the history can restore the cleared container.
        /// </summary>
        public void ClearPositions()
        {
            // Keys are position indices, for NumPositions positions, and each pair holds the old
            // sample and the new unused one.
            var positions = new Dictionary<int, SamplePositionChange.SamplePositionPair>();
            for (var i = 0; i < _model.UserLayout.NumPositions; i++)
            {
                positions.Add(i,
                    new SamplePositionChange.SamplePositionPair(_model.UserLayout.Containers[_model.CurrentContainer].Positions[i],
                        new SampleInfo(LayoutDetails.UnusedType, 0, null)));
            }

            // One unused, group 0 sample is written into every position of the current container.
            var emptyPosition = new SampleInfo(LayoutDetails.UnusedType, 0, null);
            for (var i = 0; i < _model.UserLayout.Containers[_model.CurrentContainer].Positions.Count; i++)
            {
                _model.UserLayout.Containers[_model.CurrentContainer].Positions[i] = emptyPosition;
            }
            RecordAction(
                new SamplePositionChange(_model.CurrentContainer, positions));
            PositionsCleared?.Invoke(this, EventArgs.Empty);
        }

        public void SetCurrentContainer(int index)
        {
            _model.CurrentContainer = index;
            CurrentContainerChanged?.Invoke(this, new ContainerEventArgs(index));
        }

        /// <summary>
        /// Snapshots the current container into a separate list, so erase strokes that change the
        /// live positions can later be compared against the state before erasing began.
        /// </summary>
        public void BackupContainerForErase()
        {
            var container = _model.UserLayout.Containers[_model.CurrentContainer].Positions.ToList();
            _model.EraseStartContainer = new Container(container);
        }

        public void SetSampleInfo(SampleInfo clickedSampleInfo)
        {
            _model.ClearTypeGroup(clickedSampleInfo.Group, clickedSampleInfo.TypeId);
            SampleChanged?.Invoke(this,
                new SamplesChangedEventArgs(_model.CurrentContainer, null, SampleInfoCache.SampleInfos));
        }

        /// <summary>
        /// Does nothing unless BackupContainerForErase ran first. It compares each position with
        /// the backup by group and type id and records only the positions that differ; for example,
        /// if positions 3 and 7 were erased, the action holds two pairs. If nothing changed, no
        /// action is recorded. The backup is always cleared, so one backup covers one erase
        /// session.
        /// </summary>
        public void CommitEraseChanges()
        {
            if (_model.EraseStartContainer != null)
            {
                Container cont = _model.UserLayout.Containers[_model.CurrentContainer];
                Dictionary<int, SamplePositionChange.SamplePositionPair> positions = new Dictionary<int, SamplePositionChange.SamplePositionPair>();
                for (int i = 0; i < cont.Positions.Count; i++)
                {
                    if (cont.Positions[i].Group != _model.EraseStartContainer.Positions[i].Group || cont.Positions[i].TypeId != _model.EraseStartContainer.Positions[i].TypeId)
                    {
                        positions.Add(i, new SamplePositionChange.SamplePositionPair(_model.EraseStartContainer.Positions[i], cont.Positions[i]));
                    }
                }
                if (positions.Count > 0)
                {
                    RecordAction(
                        new SamplePositionChange(_model.CurrentContainer, positions));
                }
                _model.EraseStartContainer = null;
            }
        }

        public void ValidateLayout()
        {
            List<string> values = LayoutDetailsFiltration.ValidateLayout(_model.UserLayout, _model.AssayLayouts);
            ValidationResultsChanged?.Invoke(this, new ValidationErrorsEventArgs(values));
        }

        /// <summary>
        /// A container counts as used once any one of its positions reports IsUsed, and the flag is
        /// true only if every container does. With no containers the flag stays true.
        /// </summary>
        public void UpdateAllContainersUsed()
        {
            bool allUsed = true;
            foreach (Container container in _model.UserLayout.Containers)
            {
                bool used = false;
                foreach (SampleInfo sampleInfo in container.Positions)
                {
                    if (sampleInfo.IsUsed)
                    {
                        used = true;
                        break;
                    }
                }
                if (!used)
                {
                    allUsed = false;
                }
            }
            AllContainersUsedChanged?.Invoke(this, new FlagEventArgs(allUsed));
        }

        /// <summary>
        /// Scans only the current container and stops at the first used position.
        /// </summary>
        public void UpdateCurrentContainerUsed()
        {
            bool used = false;
            foreach (SampleInfo sampleInfo in _model.UserLayout.Containers[_model.CurrentContainer].Positions)
            {
                if (sampleInfo.IsUsed)
                {
                    used = true;
                    break;
                }
            }
            CurrentContainerUsedChanged?.Invoke(this, new FlagEventArgs(used));
        }

        /// <summary>
        /// Builds a container with NumPositions copies of an unused sample in group 1. When curves
        /// exist, the first curve's plate number and sample type become its curve defaults. It then
        /// adds the list item, records an insertion at the last index and reports that index.
        /// </summary>
        public void AddContainer()
        {
            int sampleTypeIdMask = LayoutDetails.UnusedType;
            int group = 1;
            Container container = new Container(Enumerable.Repeat(new SampleInfo(sampleTypeIdMask, group, null),
                _model.UserLayout.NumPositions).ToList());
            if (ContainerListItem.CurvesCollection.Count > 0)
            {
                container.UseCurveContainer = ContainerListItem.CurvesCollection.First().GetPlateNumber;
                container.UseCurveType = ContainerListItem.CurvesCollection.First().GetSampleTypeId;
            }
            _model.UserLayout.Containers.Add(container);
            ApplyCurveSettings(_model.UserLayout, _model.UserLayout.Containers.Count - 1);
            RecordAction(
                new ContainerInsertion(container, _model.UserLayout.Containers.Count - 1, true));
            ContainerAdded?.Invoke(this,
                new ContainerEventArgs(_model.UserLayout.Containers.Count - 1));
        }

        /// <summary>
        /// The positions are copied into a new array, so the new container gets its own list and
        /// later edits to one list's slots do not show in the other. The curve settings are copied
        /// from the source, and the copy is appended at the end and recorded as an insertion there.
        /// </summary>
        public void DuplicateContainer(int containerIndex)
        {
            Container sourceContainer = _model.UserLayout.Containers[containerIndex];
            ApplyCurveSettings(_model.UserLayout, containerIndex);

            SampleInfo[] positions = new SampleInfo[sourceContainer.Positions.Count];
            sourceContainer.Positions.CopyTo(positions);
            Container newContainer = new Container(positions.ToList())
            {
                UseCurveType = sourceContainer.UseCurveType,
                UseCurveContainer = sourceContainer.UseCurveContainer
            };
            _model.UserLayout.Containers.Add(newContainer);

            RecordAction(
                new ContainerInsertion(newContainer, _model.UserLayout.Containers.Count - 1, true));
            ContainerDuplicated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Tests TypeId against the unused type, not IsUsed, so this can differ from
        /// UpdateCurrentContainerUsed for samples that the two tests judge differently.
        /// </summary>
        public bool IsCurrentContainerEmpty()
        {
            foreach (var position in _model.UserLayout.Containers[_model.CurrentContainer].Positions)
            {
                if (position.TypeId != LayoutDetails.UnusedType)
                    return false;
            }
            return true;
        }

        public int GetHighestGroupNum(int startType)
        {
            int result = _model.UserLayout.Containers[_model.CurrentContainer].HighestGroupNum(startType);
            return result;
        }

        public void RefreshSampleTypes()
        {
            _sampleTypeList.LoadSampleTypes(_model.UserLayout);
            NumPositionsChanged?.Invoke(this, new MaxSampleCountEventArgs(_model.UserLayout.NumPositions));
        }

        public void NotifySampleTypes()
        {
            SampleTypesChanged?.Invoke(this, new SampleTypesEventArgs(_sampleTypeList.SampleTypeCollection));
        }

        /// <summary>
        /// The event carries the history's redo and undo flags after the call, plus the container
        /// index and type of the returned action, so the view can refresh that container.
        /// </summary>
        public void Undo()
        {
            IContainer action = _history.Redo(_model.UserLayout);
            UndoStateChanged?.Invoke(this,
                new UndoRedoEventArgs(_history.CanRedo, _history.CanUndo, action.ConteinerIndex, action.GetType()));
        }

        public void Redo()
        {
            IContainer action = _history.Undo(_model.UserLayout);
            RedoStateChanged?.Invoke(this,
                new UndoRedoEventArgs(_history.CanRedo, _history.CanUndo, action.ConteinerIndex, action.GetType()));
        }

        /// <summary>
        /// Every editing path ends here. It pushes the action and reports the new undo/redo flags
        /// with the action's container index and type.
        /// </summary>
        public void RecordAction(IContainer action)
        {
            _history.Push(action);
            ActionRecorded?.Invoke(this,
                new UndoRedoEventArgs(_history.CanRedo, _history.CanUndo, action.ConteinerIndex, action.GetType()));
        }

        /// <summary>
        /// Reports -1 as the container index and IContainer as the type, since no single action
        /// applies after a reset.
        /// </summary>
        public void ClearHistory()
        {
            _history.Reset();
            HistoryCleared?.Invoke(this,
                new UndoRedoEventArgs(_history.CanRedo, _history.CanUndo, -1, typeof(IContainer)));
        }

        /// <summary>
        /// Rebuilds the assay layout types for the current sample types and container count before
        /// refreshing the items.
        /// </summary>
        public void RefreshContainersList()
        {
            _containerList.CreateAssayLayoutTypes(_model.UserLayout.SampleTypes, _model.UserLayout.Containers.Count);
            _containerList.RefreshContainersCollection();
        }

        /// <summary>
        /// If the container list finds a curve index for the container, the model container is set
        /// to that curve. A new list item is then added either way, with -1 meaning no curve, and
        /// uses the current column width and the shared edit options.
        /// </summary>
        public void ApplyCurveSettings(Layout layout, int containerIndex)
        {
            int? curveIndex = _containerList.GetCurveIndex(layout.Containers[containerIndex]);
            if (curveIndex.HasValue)
            {
                _model.SetContainerCurve(containerIndex, curveIndex.Value);
            }
            ContainerListItem item = new ContainerListItem(layout, curveIndex ?? -1, containerIndex,
                (int)_containerList.ContainersListColumnWidth, _editOptions);
            _containerList.AddContainer(item);
        }

        /// <summary>
        /// Indexes the list items by container index, so the list must hold at least as many items
        /// as the layout has containers.
        /// </summary>
        public void RefreshColumnWidths()
        {
            for (int i = 0; i < _model.UserLayout.Containers.Count; i++)
            {
                _containerList.ContainersCollection[i].SetColumnWidth((int)_containerList.ContainersListColumnWidth);
            }
        }

        /// <summary>
        /// The removed container is taken before removal so the history can restore it.
        /// UseCurveContainer is compared with index + 1, so it counts plates from 1. Removing index
        /// 1, for example, resets containers that referred to plate 2 to 0, moves a reference to
        /// plate 3 down to 2, and leaves plate 1 unchanged.
        /// </summary>
        public void RemoveContainer(int index)
        {
            Container removedContainer = _model.UserLayout.Containers[index];
            _model.RemoveContainer(index);
            _containerList.RemoveContainer(index);
            // Holds old and new curve settings for every remaining container, including unchanged
            // ones, keyed by its index after removal.
            var curveSettings = new Dictionary<int, ContainerRemoval.CurveSettingDiff>();
            for (int i = 0; i < _model.UserLayout.Containers.Count; i++)
            {
                Container container = _model.UserLayout.Containers[i];
                int? oldCurveContainer = container.UseCurveContainer;
                int? oldCurveType = container.UseCurveType;
                int? newCurveContainer = container.UseCurveContainer;
                int? newCurveType = container.UseCurveType;
                if (container.UseCurveContainer == index + 1)
                {
                    container.UseCurveContainer = 0;
                    newCurveContainer = 0;
                }
                else if (container.UseCurveContainer > index + 1)
                {
                    container.UseCurveContainer = container.UseCurveContainer - 1;
                    newCurveContainer = container.UseCurveContainer;
                }
                curveSettings.Add(i, new ContainerRemoval.CurveSettingDiff(newCurveType, newCurveContainer, oldCurveType, oldCurveContainer));
            }
            RecordAction(new ContainerRemoval(curveSettings, index, removedContainer));
            ContainerRemoved?.Invoke(this, EventArgs.Empty);
        }

        public void NotifyContainersChanged()
        {
            ContainersChanged?.Invoke(this, new ContainerUiEventArgs(_containerList.ContainersCollection));
        }

        /// <summary>
        /// Returns the number of items in the containers collection, not an index into it.
        /// </summary>
        public int GetContainersListIndex()
        {
            return _containerList.GetContainersCollectionCount();
        }

        public void ResetContainersList()
        {
            _containerList.ResetContainersCollection();
        }

        public ContainerListItem GetContainerItem(int index)
        {
            return _containerList.GetContainer(index);
        }

        /// <summary>
        /// sets listview to work with drag&amp;drop
        /// </summary>
        /// <param name="listView">listview ui element</param>
        public void EnableDragDrop(ListView listView)
        {
            // The container list becomes the drop handler, so a drop in this ListView raises its
            // ContainerMoved event, which OnContainerMoved applies to the model.
            DragDrop.SetDropHandler(listView, _containerList);
        }

        /// <summary>
        /// switch off listView behavoir
        /// </summary>
        /// <param name="listView">listview ui element</param>
        public void DisableDragDrop(ListView listView)
        {
            DragDrop.SetIsDragSource(listView, false);
            DragDrop.SetIsDropTarget(listView, false);
        }

        public void DisableEditing()
        {
            _editOptions.CanEdit = false;
        }

        /// <summary>
        /// When a preview is running, the preview is rebuilt at once with the new type before the
        /// selection is reported.
        /// </summary>
        public void SelectSampleType(SampleType sampleType)
        {
            _preview.SampleType = sampleType;
            if (_preview.IsPreview)
            {
                RefreshPreview();
            }
            SampleTypeSelected?.Invoke(this,
                new SampleTypeEventArgs(sampleType));
        }

        /// <summary>
        /// Only stores the two positions in the preview state; nothing is recomputed or raised
        /// here.
        /// </summary>
        public void SetSwapPositions(int firstPosition, int secondPosition)
        {
            _preview.FirstPosition = firstPosition;
            _preview.SecondPosition = secondPosition;
        }

        public void SetPreviewSettings(FillOptions settings)
        {
            _preview.Settings = settings;
        }

        /// <summary>
        /// The clone keeps only type id and group, with null as the third argument. The preview
        /// flag is set before the preview state receives the snapshot.
        /// </summary>
        public void BeginPreview()
        {
            var sampleInfos = _model.UserLayout.Containers[_model.CurrentContainer].Positions;
            var cloneSampleInfos = sampleInfos.Select(info => new SampleInfo(info.TypeId, info.Group, null)).ToList();

            _preview.IsPreview = true;
            _preview.HandlePreviewStart(cloneSampleInfos);
        }

        /// <summary>
        /// Writes the preview into the layout at the current container, then clears the flag and
        /// reports the commit.
        /// </summary>
        public void EndPreview()
        {
            _preview.HandlePreviewConfirmed(_model.UserLayout, _model.CurrentContainer);
            _preview.IsPreview = false;
            PreviewCommitted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Builds old/new pairs for every position in the current preview and records them as one
        /// position change. The view is then given the new and old samples and the progress bar is
        /// updated. The suggested group uses the highest group among the new samples, so the
        /// preview must hold at least one entry, or First throws.
        /// </summary>
        public void CancelPreview()
        {
            _preview.IsPreview = false;
            var newPreviewSampleInfos = _preview.NewPreviewSampleInfos.Keys
                    .ToDictionary(c => c, c => new SamplePositionChange.SamplePositionPair(_preview.OldPreviewSampleInfos[c], _preview.NewPreviewSampleInfos[c]));
            RecordAction(
                new SamplePositionChange(_model.CurrentContainer, newPreviewSampleInfos));
            PreviewUpdated?.Invoke(this,
                new SamplesChangedEventArgs(_model.CurrentContainer, _preview.NewPreviewSampleInfos,
                    _preview.OldPreviewSampleInfos));
            UpdateProgressBar(_preview.NewPreviewSampleInfos.Count, _preview.Settings,
                _preview.NewPreviewSampleInfos.Values.OrderByDescending(c => c.Group).First().Group);
        }

        /// <summary>
        /// Runs only while a preview is active. The current preview is written into the layout
        /// first, and the positions are snapshotted after that write. The preview is then computed
        /// again, and the old values are taken from the snapshot at the same position keys. Nothing
        /// is recorded in the history here.
        /// </summary>
        public void RefreshPreview()
        {
            if (_preview.IsPreview)
            {
                _preview.HandlePreviewConfirmed(_model.UserLayout, _model.CurrentContainer);
                var saveList = _model.UserLayout.Containers[_model.CurrentContainer].Positions
                    .Select(info => new SampleInfo(info.TypeId, info.Group, null)).ToList();
                var newSampleInfos = _preview.GetPreviewSampleInfos(_model.UserLayout, _model.CurrentContainer);
                var oldSampleInfos = newSampleInfos.Keys.ToDictionary(k => k, k => saveList[k]);
                _preview.NewPreviewSampleInfos = newSampleInfos;
                _preview.OldPreviewSampleInfos = oldSampleInfos;
                PreviewStarted?.Invoke(this,
                    new SamplesChangedEventArgs(_model.CurrentContainer, newSampleInfos, oldSampleInfos));
            }
        }

        /// <summary>
        /// Same computation as RefreshPreview without the active-preview check or the confirm step.
        /// It then records the change as one action, reports it and updates the suggested group, so
        /// the new preview must not be empty.
        /// </summary>
        public void UpdatePreview()
        {
            var saveList = _model.UserLayout.Containers[_model.CurrentContainer].Positions
                .Select(info => new SampleInfo(info.TypeId, info.Group, null)).ToList();
            var newSampleInfos = _preview.GetPreviewSampleInfos(_model.UserLayout, _model.CurrentContainer);
            var oldSampleInfos = newSampleInfos.Keys.ToDictionary(k => k, k => saveList[k]);
            _preview.NewPreviewSampleInfos = newSampleInfos;
            _preview.OldPreviewSampleInfos = oldSampleInfos;
            var changes = _preview.NewPreviewSampleInfos.Keys
                    .ToDictionary(k => k, k => new SamplePositionChange.SamplePositionPair(_preview.OldPreviewSampleInfos[k], _preview.NewPreviewSampleInfos[k]));
            RecordAction(
                new SamplePositionChange(_model.CurrentContainer, changes));
            PreviewUpdated?.Invoke(this,
                new SamplesChangedEventArgs(_model.CurrentContainer, newSampleInfos, oldSampleInfos));
            UpdateProgressBar(_preview.NewPreviewSampleInfos.Count, _preview.Settings,
                _preview.NewPreviewSampleInfos.Values.OrderByDescending(c => c.Group).First().Group);
        }

        public void SetContainersListColumnWidth(float columnWidth)
        {
            _containerList.ContainersListColumnWidth = columnWidth;
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Removes and reinserts at the new index, so the items in between shift by one rather than
        /// being exchanged. For example, moving 0 to 2 in [A,B,C] gives [B,C,A]. No event is raised
        /// here.
        /// </summary>
        private void OnContainerMoved(object sender, IndexChangedEventArgs e)
        {
            Container container = _model.UserLayout.Containers[e.OldIndex];
            _model.UserLayout.Containers.RemoveAt(e.OldIndex);
            _model.UserLayout.Containers.Insert(e.NewIndex, container);
            RecordAction(new ContainerSwap(e.OldIndex, e.NewIndex));
        }

        /// <summary>
        /// Acts only while curves are shown and only for a real curve index. Curve type and curve
        /// container are read before and after SetContainerCurve, with null mapped to -1, so the
        /// recorded change can restore both values.
        /// </summary>
        private void OnCurveChanged(object sender, CurveChangedEventArgs e)
        {
            if (_containerList.ShowCurves)
            {
                if (e.NewCurveIndex >= 0)
                {
                    int oldCurveType = _model.UserLayout.Containers[e.Container].UseCurveType ?? -1;
                    int oldCurveContainer = _model.UserLayout.Containers[e.Container].UseCurveContainer ?? -1;
                    _model.SetContainerCurve(e.Container, e.NewCurveIndex);
                    int newCurveType = _model.UserLayout.Containers[e.Container].UseCurveType ?? -1;
                    int newCurveContainer = _model.UserLayout.Containers[e.Container].UseCurveContainer ?? -1;
                    RecordAction(new CurveTypeChange(e.Container, oldCurveType, oldCurveContainer, newCurveType, newCurveContainer));
                }
            }
        }

        /// <summary>
        /// Nothing is raised when the highest group is 0. Otherwise span = curveGroup -
        /// settings.Group + 1. For example, 12 positions with curveGroup 4 and Group 1 give span 4,
        /// remainder 0 and quotient 3. If Replicates is 3, the suggested group is 5, the next
        /// group; otherwise it stays 4.
        /// </summary>
        void UpdateProgressBar(int numEmpty, FillOptions settings, int curveGroup)
        {
            if (curveGroup != 0)
            {
                // Becomes zero only when the count fills whole groups across the span.
                int partialAssignedNumber = numEmpty % (curveGroup - settings.Group + 1);
                int remaining = numEmpty / (curveGroup - settings.Group + 1);
                int value;
                if (partialAssignedNumber == 0 && remaining == settings.Replicates)
                {
                    value = curveGroup + 1;
                }
                else
                {
                    value = curveGroup;
                }
                SuggestedGroupChanged?.Invoke(this, new GroupEventArgs(value));
            }
        }

        #endregion
    }
}
