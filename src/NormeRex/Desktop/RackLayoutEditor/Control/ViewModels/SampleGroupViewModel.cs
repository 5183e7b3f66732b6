/*
 * Keeps the editable group sequence of a rack layout as a grid collection of samples and turns
 * cell edits into change actions from the undo/redo namespace. BuildDatagrid fills the collection
 * and its sample types from a UserLayoutType. Each added item gets a property handler, which
 * compares the edited value with EditValue and raises PropertyChanged carrying a
 * ChangeEditorAction. Clear, Delete and AddSamples return maps from index to sample, and
 * MakeSamplesSertainSectionType returns the changed indices, so callers can record or restore the
 * changes. Clear and Delete detach the handlers before the items are removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace NormeRex.Desktop.RackLayoutEditor.Control.ViewModels
{
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.RackLayoutEditor.Control.ControlEventArgs;
    using NormeRex.Desktop.RackLayoutEditor.Control.Helpers;
    using NormeRex.Desktop.RackLayoutEditor.Control.UndoRedo;

    internal class GroupSequenceDataGridViewModel
    {
        #region Fields

        /// <summary>
        /// Raised from the per-sample handler; for a Group, Replicates or Type edit that differs
        /// from EditValue, the args carry the action describing it.
        /// </summary>
        public event EventHandler<PropertyChangedActionEventArgs> PropertyChanged;

        /// <summary>
        /// The values the per-sample handler compares against; callers set it, and it must be
        /// non-null before a Group, Replicates or Type change arrives, because the handler
        /// dereferences it.
        /// </summary>
        private SampleViewModel editValue;

        private readonly MainGridCollection groupSequenceSamples;

        #endregion

        #region Constructors

        public GroupSequenceDataGridViewModel()
        {
            // The collection gets its own new SampleTypesViewModel, which BuildDatagrid later
            // clears and refills.
            this.groupSequenceSamples = new MainGridCollection(new SampleTypesViewModel());
            // Subscribed once here, so every item added later is hooked up by the handler below.
            this.GroupSequenceSamples.CollectionChanged += this.GroupSequenceSamples_CollectionChanged;
        }

        #endregion

        #region Properties

        public SampleViewModel EditValue
        {
            get
            {
                return this.editValue;
            }

            set
            {
                this.editValue = value;
            }
        }

        public MainGridCollection GroupSequenceSamples
        {
            get
            {
                return this.groupSequenceSamples;
            }
        }

        #endregion

        private void GroupSequenceSamples_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var samples = (MainGridCollection)sender;
            // Only additions are handled; Clear and Delete unhook items themselves before removing
            // them.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Walks the whole collection but hooks only the items found in NewItems, so one
                // Add subscribes just the new sample.
                foreach (var sample in samples)
                {
                    if (e.NewItems.Contains(sample))
                    {
                        sample.PropertyChanged += this.GroupSequenceSample_PropertyChanged;
                    }
                }
            }
        }

        private void GroupSequenceSample_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ChangeEditorAction changeGrouping = null;
            // The sender is the row wrapper, whose Sample holds the edited values; the wrapper
            // re-raises the sample's own property names.
            var sample = ((SampleEditorViewModel)sender).Sample;
            var propertyName = e.PropertyName;
            switch (propertyName)
            {
                case "Group":
                    // When the edited value equals EditValue, no action is created and no event is
                    // raised.
                    if (sample.Group == this.EditValue.Group)
                    {
                        return;
                    }

                    // The action records the row's position in the collection, which field
                    // changed, the sample's current value, and then EditValue's value.
                    changeGrouping = new ChangeEditorAction(
                        this.GroupSequenceSamples.IndexOfSample(sample),
                        ChangeEditorAction.SampleValue.Group,
                        sample.Group,
                        this.EditValue.Group);
                    break;
                case "Replicates":
                    if (sample.Replicates == this.EditValue.Replicates)
                    {
                        return;
                    }

                    changeGrouping = new ChangeEditorAction(
                        this.GroupSequenceSamples.IndexOfSample(sample),
                        ChangeEditorAction.SampleValue.Replicates,
                        sample.Replicates,
                        this.EditValue.Replicates);
                    break;
                case "Type":
                    // Types are compared and recorded by Id, not by view-model reference.
                    if (sample.Type.Id == this.EditValue.Type.Id)
                    {
                        return;
                    }

                    changeGrouping = new ChangeEditorAction(
                        this.GroupSequenceSamples.IndexOfSample(sample),
                        ChangeEditorAction.SampleValue.Type,
                        sample.Type.Id,
                        this.EditValue.Type.Id);
                    break;
                default:
                    break;
            }

            //raise the event
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedActionEventArgs(changeGrouping));
            }
        }

        /// <summary>
        /// Snapshots every row under its current index before emptying the collection; with three
        /// rows the result maps 0, 1 and 2 to them, so they can be put back at the same positions.
        /// </summary>
        public Dictionary<int, SampleViewModel> Clear()
        {
            var dictionary = new Dictionary<int, SampleViewModel>();
            for (int index = 0; index < this.GroupSequenceSamples.Count; index++)
            {
                // Detaching first stops the removed samples from raising actions into this model
                // later.
                this.GroupSequenceSamples[index].PropertyChanged -= this.GroupSequenceSample_PropertyChanged;
                dictionary.Add(index, this.GroupSequenceSamples[index]);
            }

            this.GroupSequenceSamples.ClearSamples();
            return dictionary;
        }

        /// <summary>
        /// Returns the removed samples keyed by the index each held before removal; selecting rows
        /// 5 and 2 gives keys 2 and 5, and the sort makes the reverse loop remove 5 before 2.
        /// </summary>
        public Dictionary<int, SampleViewModel> Delete(IList selectedItems)
        {
            var remove = new List<int>();
            foreach (var item in selectedItems)
            {
                remove.Add(this.GroupSequenceSamples.IndexOfSample(((SampleEditorViewModel)item).Sample));
                remove.Sort();
            }

            var removedCollection = new Dictionary<int, SampleViewModel>();
            foreach (var index in remove)
            {
                removedCollection.Add(index, this.GroupSequenceSamples[index]);
            }

            // Remove from highest to lowest index
            // to prevent the collection from shifting when items are being removed
            for (int index = remove.Count - 1; index >= 0; index--)
            {
                this.GroupSequenceSamples[remove[index]].PropertyChanged -= this.GroupSequenceSample_PropertyChanged;
                this.GroupSequenceSamples.RemoveSampleAt(remove[index]);
            }

            return removedCollection;
        }

        /// <summary>
        /// Add new sample groups of the specified type
        /// </summary>
        public Dictionary<int, SampleViewModel> AddSamples(
            UserLayoutType userLayoutType,
            AddSampleType checkedSampleType,
            int checkedSampleTypeId,
            int numberOfAddedGroups,
            int numberOfAddedReplicates,
            IList selectedItems,
            int maxIndex)
        {
            var defaultSampleTypeId = checkedSampleTypeId;
            var enableIsFixed = true;
            var isComplexSample = false;
            // First throws InvalidOperationException when the grid's types hold no entry with the
            // checked id.
            var orderedSampleType =
                this.GroupSequenceSamples.MainGridViewModel.SampleTypes.First(stype => stype.Id == defaultSampleTypeId);
            // Maps every type id of the layout to the highest Group number it already uses,
            // starting at 0; if type 3 has groups 1 and 2 the entry becomes 2, and three new
            // groups are numbered 3, 4 and 5. A checked id that is not among the layout's types
            // makes the lookup below throw KeyNotFoundException.
            var sampleType = userLayoutType.SampleTypes.ToDictionary(st => st.Id, st => 0);
            if (userLayoutType.GroupSequence.Items != null)
            {
                foreach (var sampleGroup in userLayoutType.GroupSequence.Items)
                {
                    foreach (var sample in sampleGroup.Sample)
                    {
                        sampleType[sample.TypeId] = Math.Max(sampleType[sample.TypeId], sample.Group);
                    }
                }

                // One dynamic section anywhere in the sequence switches the lock rule to depend on
                // neighbouring groups.
                if (userLayoutType.GroupSequence.ItemsElementName.Any(x => x == ItemsChoiceType.DynamicSample))
                {
                    isComplexSample = true;
                }

                //Set EnabledIsFixed for this sample type
                if (isComplexSample)
                {
                    // With dynamic sections present, a new group is locked when it goes at either
                    // end of the sequence, or when either row it is placed between is locked.
                    switch (checkedSampleType)
                    {
                        case AddSampleType.BeforeSelection:
                            if (maxIndex <= 0)
                            {
                                enableIsFixed = true;
                            }
                            else
                            {
                                // Inserting before maxIndex puts the groups between rows maxIndex
                                // - 1 and maxIndex; if rows 3 and 4 are both unlocked, the new
                                // groups are unlocked too.
                                enableIsFixed = this.GroupSequenceSamples[maxIndex].IsFixed ||
                                                this.GroupSequenceSamples[maxIndex - 1].IsFixed;
                            }

                            break;
                        case AddSampleType.AfterSelection:

                            if ((maxIndex + selectedItems.Count) >= this.GroupSequenceSamples.Count)
                            {
                                enableIsFixed = true;
                            }
                            else
                            {
                                // Inserting after the selection puts the groups between its last
                                // row, maxIndex + count - 1, and the next row; maxIndex 4 with two
                                // selected rows checks rows 5 and 6.
                                enableIsFixed = this.GroupSequenceSamples[maxIndex + selectedItems.Count - 1].IsFixed ||
                                                this.GroupSequenceSamples[maxIndex + selectedItems.Count].IsFixed;
                            }

                            break;
                        case AddSampleType.Append:
                            enableIsFixed = true;
                            break;
                    }
                }
                else
                {
                    // Without dynamic sections the lock depends only on the type: a type that adds
                    // dynamic samples gives unlocked groups.
                    enableIsFixed = !orderedSampleType.AddDynamic;
                }
            }
            else
            {
                // The same rule applies when the sequence has no sections; every entry of the
                // group map then stays 0, so numbering starts at 1.
                enableIsFixed = !orderedSampleType.AddDynamic;
            }

            var dictionary = new Dictionary<int, SampleViewModel>();
            for (int index = 1; index <= numberOfAddedGroups; index++)
            {
                // The default position is the end; it is used as is for Append and read again on
                // each pass, because Count grows with every insert.
                var maximumGroup = this.GroupSequenceSamples.Count;
                var sample = new SampleViewModel
                {
                    Group = sampleType[checkedSampleTypeId] + index,
                    Replicates = numberOfAddedReplicates,
                    Type = orderedSampleType,
                    IsFixed = enableIsFixed
                };

                switch (checkedSampleType)
                {
                    case AddSampleType.BeforeSelection:
                        // Successive groups go to maxIndex, maxIndex + 1 and so on; with maxIndex
                        // 4, three groups land at 4, 5 and 6 in order, pushing the old row 4 down
                        // to 7.
                        maximumGroup = maxIndex + index - 1;
                        break;
                    case AddSampleType.AfterSelection:
                        // With maxIndex 4 and two selected rows, groups land at 6, 7 and 8,
                        // directly after the last selected row at 5.
                        maximumGroup = maxIndex + (selectedItems.Count - 1) + index;
                        break;
                    case AddSampleType.Append:
                        maximumGroup = this.GroupSequenceSamples.Count;
                        break;
                }

                // Keys are insert positions in the order of insertion, so each key holds only once
                // the earlier groups are in place.
                dictionary.Add(maximumGroup, sample);
                this.GroupSequenceSamples.InsertSample(maximumGroup, sample);
             }

            return dictionary;
        }

        /// <summary>
        /// Sets IsFixed to enabled on each selected row and returns only the indices whose value
        /// actually changed; rows already at that value are left out.
        /// </summary>
        public List<int> MakeSamplesSertainSectionType(IList selectedItems, bool enabled)
        {
            var changedList = new List<int>();
            foreach (SampleEditorViewModel item in selectedItems)
            {
                int index = this.GroupSequenceSamples.IndexOfSample(item.Sample);
                if (this.GroupSequenceSamples[index].IsFixed != enabled)
                {
                    GroupSequenceSamples[index].IsFixed = enabled;
                    changedList.Add(index);
                }
            }

            return changedList;
        }

        /// <summary>
        /// Samples are cleared before the types they refer to, and the types are refilled before
        /// the samples, so each sample can find its type view model.
        /// </summary>
        public void BuildDatagrid(UserLayoutType userLayoutType)
        {
            //clear the existing group sequence
            this.GroupSequenceSamples.ClearSamples();

            //clear the sample type viewmodel
            this.GroupSequenceSamples.MainGridViewModel.ClearSampleTypes();

            //add the sample types
            foreach (var sampleType in userLayoutType.SampleTypes)
            {
                var stypevm = new SampleTypeViewModel(sampleType);
                this.GroupSequenceSamples.MainGridViewModel.AddSampleType(stypevm);
            }

            //add groups
            if (userLayoutType.GroupSequence.Items != null)
            {
                // Items and ItemsElementName are parallel arrays: the element name of a section
                // decides the lock for each of its samples, with Sample giving IsFixed true and
                // any other kind, such as DynamicSample, giving false.
                for (int groupIndex = 0; groupIndex < userLayoutType.GroupSequence.Items.Length; groupIndex++)
                {
                    foreach (var sample in userLayoutType.GroupSequence.Items[groupIndex].Sample)
                    {
                        // An unknown TypeId leaves Type null, because FirstOrDefault is used for
                        // the lookup.
                        var sampleBase = new SampleViewModel
                        {
                            Group = sample.Group,
                            Replicates = sample.Replicates,
                            Type =
                                this
                                    .GroupSequenceSamples
                                    .MainGridViewModel
                                    .SampleTypes
                                    .FirstOrDefault(tp => tp.Id == sample.TypeId),
                                    IsFixed = userLayoutType.GroupSequence.ItemsElementName[groupIndex] ==
                                            ItemsChoiceType.Sample
                        };

                        this.GroupSequenceSamples.AddSample(sampleBase);
                    }
                }
            }
        }
    }
}
