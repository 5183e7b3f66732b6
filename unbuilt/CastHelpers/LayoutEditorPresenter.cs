/*
 * Keeps the current layout as an XML string and passes editor actions on to a sample-group view
 * model and an undo/redo history, raising an event after each step. NotifyWidthChanged,
 * ApplyLayout and RefreshLayout parse XmlSource afresh on every call, so SetDocument or
 * ResetDocument should set it before they run. Undo and Redo replace XmlSource with the string the
 * history returns, while ExecuteCommand and ClearHistory change only the history. The suppression
 * flag is read only through IsSuppressed, so callers decide whether to act on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace CastHelpers
{
    internal class LayoutEditorPresenter
    {
        /// <summary>
        /// Holds the sample state that the Notify and ApplyLayout methods change, and its
        /// GroupSequenceChanged event is passed on as ValueChanged.
        /// </summary>
        private readonly SampleGroupViewModel mSamplesControlListBindingHelper;
        /// <summary>
        /// Undo and Redo take the current XmlSource and return the string that replaces it.
        /// </summary>
        private readonly UndoRedoHistory mImmediateUndoableComponentCommandsManager;
        private readonly SuppressionSettings mSuppressionSettings;

        public LayoutEditorPresenter()
        {
            mImmediateUndoableComponentCommandsManager = new UndoRedoHistory();
            mSamplesControlListBindingHelper = new SampleGroupViewModel();
            // The subscription is made once here and kept for the presenter's lifetime, so every
            // group-sequence change reaches listeners as ValueChanged with the same event args.
            mSamplesControlListBindingHelper.GroupSequenceChanged += OnGroupSequenceChanged;
            mSuppressionSettings = new SuppressionSettings();
        }

        public event EventHandler DocumentReset;
        public event EventHandler DocumentChanged;
        /// <summary>
        /// Starts empty, so a method that deserializes it before SetDocument or ResetDocument hands
        /// an empty string to the serializer.
        /// </summary>
        public string XmlSource { get; private set; } = string.Empty;

        /// <summary>
        /// SetDocument and ResetDocument store the string the same way and differ only in the event
        /// they raise, which lets listeners tell an edit from a full reload.
        /// </summary>
        public void SetDocument(string xmlSource)
        {
            XmlSource = xmlSource;
            DocumentChanged?.Invoke(this, EventArgs.Empty);
        }
        public void ResetDocument(string xmlSource)
        {
            XmlSource = xmlSource;
            DocumentReset?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler EditValueChanged;
        public event EventHandler<ChangeEditorActionEventArgs> ValueChanged;
        public event EventHandler<ItemsChangedEventArgs> SamplesLoaded;
        public event EventHandler<ItemsChangedEventArgs> SamplesFiltered;
        public event EventHandler<ItemsChangedEventArgs> SamplesLayoutApplied;
        public event EventHandler<FixedStateChangedEventArgs> SelectionChanged;
        public event EventHandler LayoutRefreshed;
        public event EventHandler<LayoutWidthEventArgs> WidthChanged;

        public void NotifyWidthChanged()
        {
            var current = ModelSerializer.DeserializeString<UserLayoutType>(XmlSource);
            // A null layout or missing dimensions gives a width of 0 rather than an exception, so
            // a layout without LayoutDimensions reports 0.
            var dimensions = current?.LayoutDimensions?.Width ?? 0;

            WidthChanged?.Invoke(this, new LayoutWidthEventArgs(dimensions));
        }

        public SampleListViewModel GetSequenceSamples()
        {
            return mSamplesControlListBindingHelper.GroupSequenceSamples;
        }

        public void SetEditValue(SampleViewModel userModelSamples)
        {
            mSamplesControlListBindingHelper.EditValue = userModelSamples;
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        void OnGroupSequenceChanged(object sender, ChangeEditorActionEventArgs e)
        {
            ValueChanged?.Invoke(this, e);
        }

        public void NotifySamplesLoaded()
        {
            // The dictionary returned by ClearSamples is passed unchanged to SamplesLoaded
            // listeners.
            var dictionary = mSamplesControlListBindingHelper.ClearSamples();

            SamplesLoaded?.Invoke(this, new ItemsChangedEventArgs(dictionary));
        }

        public void NotifySamplesFiltered(IList selectedWells)
        {
            var dictionary = mSamplesControlListBindingHelper.RemoveSamples(selectedWells);

            SamplesFiltered?.Invoke(this, new ItemsChangedEventArgs(dictionary));
        }

        public void ApplyLayout(SelectionPlacement placement, int assayListLayoutTypeStructuresRowIndex, int assayListLayoutTypeStructuresColumnIndex, int assayListLayoutTypeStructuresSectionIndex, IList selectedWells, int rescanAssayListLayoutIndex)
        {
            var assayListLayoutType = ModelSerializer.DeserializeString<UserLayoutType>(XmlSource);
            // The layout is parsed fresh from XmlSource, so it includes any change made through
            // SetDocument, ResetDocument, Undo or Redo since the last call.
            var dictionary = mSamplesControlListBindingHelper.AddSampleGroup(assayListLayoutType, placement, assayListLayoutTypeStructuresRowIndex, assayListLayoutTypeStructuresColumnIndex, assayListLayoutTypeStructuresSectionIndex, selectedWells, rescanAssayListLayoutIndex);
            SamplesLayoutApplied?.Invoke(this, new ItemsChangedEventArgs(dictionary));
        }

        public void NotifySelectionChanged(IList selectedWells, bool locking)
        {
            // The same locking flag goes to the view model and into the event args, so listeners
            // get the flag together with the list that SetSamplesFixed returned.
            List<int> fixedSamples = mSamplesControlListBindingHelper.SetSamplesFixed(selectedWells, locking);

            SelectionChanged?.Invoke(this, new FixedStateChangedEventArgs(locking, fixedSamples));
        }

        public void RefreshLayout()
        {
            var assayListLayoutType = ModelSerializer.DeserializeString<UserLayoutType>(XmlSource);
            // The view model is reloaded from the parsed document before LayoutRefreshed fires, so
            // handlers see the new state.
            mSamplesControlListBindingHelper.LoadLayout(assayListLayoutType);
            LayoutRefreshed?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<UndoRedoStateEventArgs> UndoStateChanged;
        public event EventHandler<UndoRedoStateEventArgs> RedoStateChanged;
        public event EventHandler<UndoRedoStateEventArgs> CommandExecuted;
        public event EventHandler<UndoRedoStateEventArgs> HistoryCleared;

        public void Undo()
        {
            XmlSource = mImmediateUndoableComponentCommandsManager.Undo(XmlSource);
            // CanRedo comes first and CanUndo second, the same order used by all four history
            // events.
            UndoStateChanged?.Invoke(this, new UndoRedoStateEventArgs(mImmediateUndoableComponentCommandsManager.CanRedo, mImmediateUndoableComponentCommandsManager.CanUndo));
        }
        public void Redo()
        {
            XmlSource = mImmediateUndoableComponentCommandsManager.Redo(XmlSource);
            RedoStateChanged?.Invoke(this, new UndoRedoStateEventArgs(mImmediateUndoableComponentCommandsManager.CanRedo, mImmediateUndoableComponentCommandsManager.CanUndo));
        }

        public void ExecuteCommand(IStringMapper toolCommand)
        {
            // Record neither reads nor changes XmlSource, so executing a command leaves the
            // document string as it was.
            mImmediateUndoableComponentCommandsManager.Record(toolCommand);
            CommandExecuted?.Invoke(this, new UndoRedoStateEventArgs(mImmediateUndoableComponentCommandsManager.CanRedo, mImmediateUndoableComponentCommandsManager.CanUndo));
        }

        public void ClearHistory()
        {
            mImmediateUndoableComponentCommandsManager.Reset();
            // After Reset, the event carries whatever CanRedo and CanUndo now report.
            HistoryCleared?.Invoke(this, new UndoRedoStateEventArgs(mImmediateUndoableComponentCommandsManager.CanRedo, mImmediateUndoableComponentCommandsManager.CanUndo));
        }

        public bool IsSuppressed() =>
            mSuppressionSettings.Suppress;

        public void SuppressNotifications() =>
            mSuppressionSettings.Suppress = true;

        public void ResumeNotifications() =>
            mSuppressionSettings.Suppress = false;
    }
}
