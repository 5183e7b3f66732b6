using System;
using System.Collections;
using System.Linq;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.Desktop.RackLayoutEditor.Control.Helpers;
using NormeRex.Desktop.RackLayoutEditor.Control.UndoRedo;
using NormeRex.Desktop.RackLayoutEditor.Control.ViewModels;

namespace NormeRex.Desktop.RackLayoutEditor.Control
{
    /// <summary>
    /// The editing of one rack layout, as the <see cref="RackLayoutEditor"/> control drives it (no WPF here): the
    /// layout's XML held in a <see cref="RackLayoutDataHub"/>, whose group sequence the control's grid shows. Each
    /// change the hub reports (samples added, deleted or cleared, a sample's type, group or replicates edited, samples
    /// made fixed or dynamic) becomes its editor action: the layout takes the action's result and the hub records the
    /// action, so that undo and redo step through the layout XML; after an undo or redo the grid is built again from it.
    /// </summary>
    internal class RackLayoutEditorSession
    {
        private readonly RackLayoutDataHub _hub = new RackLayoutDataHub();

        public RackLayoutEditorSession(UserLayoutType layout)
        {
            if (layout == null)
            {
                throw new ArgumentNullException(nameof(layout));
            }

            _hub.GroupSequenceListPropertyChanged += (sender, e) =>
            {
                // Edits that change nothing the layout holds (a section type set by the hub itself) carry no action.
                if (e.ChangeEditorAction != null)
                {
                    Apply(e.ChangeEditorAction);
                }
            };
            _hub.GroupSequenceItemAded += (sender, e) => Apply(new AddRemoveEditorAction(true, e.Items));
            _hub.GroupSequenceItemsDelete += (sender, e) => Apply(new AddRemoveEditorAction(false, e.Items));
            _hub.GroupSequenceClear += (sender, e) => Apply(new AddRemoveEditorAction(false, e.Items));
            _hub.GroupSequenceItemSectionChanged += (sender, e) => Apply(new ChangeSectionTypeEditorAction(!e.IsFixed, e.Indexes));

            _hub.UndoClick += OnUndoRedoStateChanged;
            _hub.RedoClick += OnUndoRedoStateChanged;
            _hub.DoActionClick += OnUndoRedoStateChanged;
            _hub.ActionsReseted += OnUndoRedoStateChanged;

            _hub.LoadFromOutside(NormeRexObjectSerializer.SerializeToString(layout));
            _hub.FillGroupSequence();
            _hub.ResetActions();
        }

        /// <summary>
        /// The samples of the group sequence, in order (the grid's rows).
        /// </summary>
        public MainGridCollection Samples => _hub.GetGroupSequenceCollection();

        /// <summary>
        /// The layout's sample types (the choices of a sample's type and of the type to add).
        /// </summary>
        public SampleTypesViewModel SampleTypes => Samples.MainGridViewModel;

        public bool CanUndo { get; private set; }

        public bool CanRedo { get; private set; }

        public event EventHandler UndoRedoStateChanged;

        /// <summary>
        /// The layout as edited so far (XML).
        /// </summary>
        public string XmlSource => _hub.XmlSource;

        /// <summary>
        /// Called when the user starts editing a sample: its values before the edit, against which the change is recorded.
        /// </summary>
        public void BeginEdit(SampleViewModel sample)
        {
            _hub.SetEditValue(new SampleViewModel { Type = sample.Type, Group = sample.Group, Replicates = sample.Replicates, IsFixed = sample.IsFixed });
        }

        /// <summary>
        /// Adds <paramref name="numberOfGroups"/> samples of a type (each its own group, numbered after the type's
        /// highest group) with <paramref name="replicates"/> replicates, before or after the selected samples or at the
        /// end; with nothing selected they are appended.
        /// </summary>
        public void AddSamples(AddSampleType placement, int typeId, int numberOfGroups, int replicates, IList selectedSamples)
        {
            if (selectedSamples.Count == 0)
            {
                placement = AddSampleType.Append;
            }

            // The selection's first row (the hub adds before it, or after the selection that starts there).
            var firstSelected = selectedSamples.Count == 0
                ? 0
                : selectedSamples.Cast<SampleEditorViewModel>().Min(item => Samples.IndexOfSample(item.Sample));

            _hub.AddSamples(placement, typeId, numberOfGroups, replicates, selectedSamples, firstSelected);
        }

        public void DeleteSamples(IList selectedSamples)
        {
            if (selectedSamples.Count == 0)
            {
                return;
            }

            _hub.DeleteItemSequenceCollection(selectedSamples);
        }

        public void ClearSamples()
        {
            _hub.ClearGroupSequenceCollection();
        }

        /// <summary>
        /// Makes the selected samples fixed (a sample of the rack's fixed sections) or dynamic (of the section repeated to
        /// fill the rack).
        /// </summary>
        public void SetFixed(IList selectedSamples, bool makeFixed)
        {
            if (selectedSamples.Count == 0)
            {
                return;
            }

            _hub.MakeSamplesSertainSectionType(selectedSamples, makeFixed);
        }

        public void Undo()
        {
            if (!CanUndo)
            {
                return;
            }

            _hub.Undo();
            _hub.FillGroupSequence();
        }

        public void Redo()
        {
            if (!CanRedo)
            {
                return;
            }

            _hub.Redo();
            _hub.FillGroupSequence();
        }

        /// <summary>
        /// The edited layout, checked as a rack layout is before it is sequenced
        /// (RackLayoutExtensions.AllValidation; an invalid layout throws <see cref="global::NormeRex.Desktop.RackLayoutEditor.Exceptions.InvalidLayoutException"/> or <see cref="global::NormeRex.Desktop.RackLayoutEditor.Exceptions.InvalidRackException"/>).
        /// </summary>
        public UserLayoutType Save()
        {
            var layout = NormeRexObjectSerializer.DeserializeString<UserLayoutType>(_hub.XmlSource);
            layout.AllValidation();
            return layout;
        }

        private void Apply(IEditorAction action)
        {
            _hub.Load(action.Redo(_hub.XmlSource));
            _hub.DoAction(action);
        }

        private void OnUndoRedoStateChanged(object sender, ControlEventArgs.UndoRedoEventArgs e)
        {
            CanUndo = e.IsUndoEnable;
            CanRedo = e.IsRedoEnable;
            UndoRedoStateChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
