/*
 * Keeps two lists of selectable values, excluded and included, for a two-list picker, and turns
 * the included list into report content entries. InitData stores the context and index, asks the
 * context for every candidate item, and puts each one in a list depending on whether its Value
 * matches an ItemId in the given content. Commands move one item or all items between the lists
 * and reorder included items, and each move raises SelectionChanged. Setting either selected item
 * to a non-null value clears the other, so at most one list has a selection. GetData and
 * GetSummary read the included list in its current order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.PropertyGrid;

namespace ContentSelection
{
    static class BuildInfo
    {
        public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
    }
}

#pragma warning disable 649
namespace ContentSelection
{
    partial class SelectorViewModel : ViewModelBase, 
        NormeRex.Desktop.Editors.IContentSelectorContext
    {
        /// <summary>
        /// Context and ZTransformIndex are set by InitData before LoadItems runs, because LoadItems
        /// asks Context for the candidate items at that index.
        /// </summary>
        private ITransformAnalysisContext Context;

        private int ZTransformIndex;

        /// <summary>
        /// While this is true, RaiseSelectionChanged drops its notification.
        /// </summary>
        private bool IsInitializing;

        /// <summary>
        /// Items the user has not chosen; their order has no effect on GetData or GetSummary.
        /// </summary>
        private readonly ObservableCollection<ISelectableValue> excluded = new ObservableCollection<ISelectableValue>();

        public IEnumerable<ISelectableValue> Excluded
        {
            get { return excluded; }
        }

        /// <summary>
        /// Index form of SelectedExcluded for list binding; it reads -1 when nothing is selected or
        /// the selected item is not in the list, and out-of-range writes, including -1, are ignored
        /// rather than clearing the selection.
        /// </summary>
        public int SelectedExcludedIndex
        {
            get
            {
                return excluded.IndexOf(SelectedExcluded);
            }
            set
            {
                if (value < 0 ||
                    value >= excluded.Count)
                {
                    return;
                }

                SelectedExcluded = excluded[value];
            }
        }

        /// <summary>
        /// A change notifies both the item and the index properties and re-evaluates
        /// IncludeCommand; a non-null value clears SelectedIncluded, while null leaves the other
        /// side alone, so the two setters do not keep clearing each other.
        /// </summary>
        private ISelectableValue SelectedExcluded
        {
            get
            {
                return selectedExcluded;
            }

            set
            {
                if (selectedExcluded == value)
                {
                    return;
                }

                selectedExcluded = value;

                RaisePropertyChanged("SelectedExcluded");
                RaisePropertyChanged("SelectedExcludedIndex");

                IncludeCommand.RaiseCanExecuteChanged();

                if (value != null)
                {
                    SelectedIncluded = null;
                }
            }
        }

        private ISelectableValue selectedExcluded;

        /// <summary>
        /// Chosen items; this order is the order GetData and GetSummary emit, and the move commands
        /// change it.
        /// </summary>
        private readonly
            ObservableCollection<ISelectableValue>
        included =
            new ObservableCollection<ISelectableValue>();

        public IEnumerable<ISelectableValue> Included
        {
            get { return included; }
        }

        public int SelectedIncludedIndex
        {
            get
            {
                return included.IndexOf(SelectedIncluded);
            }
            set
            {
                if (value < 0 ||
                    value >= included.Count)
                {
                    return;
                }

                SelectedIncluded = included[value];
            }
        }

        /// <summary>
        /// Mirrors SelectedExcluded, but re-evaluates the three commands that depend on the
        /// included selection: exclude and both moves.
        /// </summary>
        public ISelectableValue SelectedIncluded
        {
            get
            {
                return selectedIncluded;
            }

            set
            {
                if (selectedIncluded == value)
                {
                    return;
                }

                selectedIncluded = value;

                RaisePropertyChanged("SelectedIncluded");
                RaisePropertyChanged("SelectedIncludedIndex");

                ExcludeCommand.RaiseCanExecuteChanged();
                MoveItemUpCommand.RaiseCanExecuteChanged();
                MoveItemDownCommand.RaiseCanExecuteChanged();

                if (value != null)
                {
                    SelectedExcluded = null;
                }
            }
        }

        private ISelectableValue selectedIncluded;

        /// <summary>
        /// Each command pairs an action with a CanExecute check that reads the current selections
        /// or list counts.
        /// </summary>
        public SelectorViewModel()
        {
            includeCommand =
                new RelayCommand(
                    Include,
                    CanInclude,
                    false);

            excludeCommand =
                new RelayCommand(
                    Exclude,
                    CanExclude,
                    false);

            includeAllCommand =
                new RelayCommand(
                    IncludeAll,
                    CanIncludeAll,
                    false);

            excludeAllCommand =
                new RelayCommand(
                    ExcludeAll,
                    CanExcludeAll,
                    false);

            moveItemUpCommand =
                new RelayCommand(
                    MoveItemUp,
                    CanMoveItemUp,
                    false);

            moveItemDownCommand =
                new RelayCommand(
                    MoveItemDown,
                    CanMoveItemDown,
                    false);
        }

        private readonly
            RelayCommand
        includeCommand;

        public RelayCommand IncludeCommand
        {
            get { return includeCommand; }
        }

        private readonly
            RelayCommand
        excludeCommand;

        public RelayCommand ExcludeCommand
        {
            get { return excludeCommand; }
        }


        private readonly
            RelayCommand
        includeAllCommand;

        public RelayCommand IncludeAllCommand
        {
            get { return includeAllCommand; }
        }


        private readonly
            RelayCommand
        excludeAllCommand;

        public RelayCommand ExcludeAllCommand
        {
            get { return excludeAllCommand; }
        }

        private readonly
            RelayCommand
        moveItemUpCommand;

        public RelayCommand MoveItemUpCommand
        {
            get { return moveItemUpCommand; }
        }

        private readonly
            RelayCommand
        moveItemDownCommand;

        public RelayCommand MoveItemDownCommand
        {
            get { return moveItemDownCommand; }
        }

        /// <summary>
        /// Raised after a user move between or within the lists; InitData fills the lists directly
        /// and does not raise it.
        /// </summary>
        public event Action SelectionChanged;

        private void RaiseSelectionChanged()
        {
            if (IsInitializing)
            {
                return;
            }

            // Copying to a local means a handler removed between the null check and the call
            // cannot cause a null invocation.
            var del = SelectionChanged;

            if (del != null)
            {
                del();
            }
        }

        /// <summary>
        /// Down is allowed only for a selected item that is not last; with three items, index 1
        /// gives true and index 2 gives false, and -1 covers no selection or a selection outside
        /// the list.
        /// </summary>
        private bool CanMoveItemDown()
        {
            if (SelectedIncludedIndex <= -1)
            {
                return false;
            }

            return SelectedIncludedIndex < included.Count - 1;
        }

        private void MoveItemDown()
        {
            MoveSelectedItem(SelectedIncludedIndex + 1);
        }

        /// <summary>
        /// Index 0 and -1 both fail, so the first item and no selection cannot move up.
        /// </summary>
        private bool CanMoveItemUp()
        {
            return SelectedIncludedIndex > 0;
        }

        private void MoveItemUp()
        {
            MoveSelectedItem(SelectedIncludedIndex - 1);
        }

        /// <summary>
        /// ObservableCollection.Move raises a single move change instead of a remove and an add,
        /// and the index is then pointed at the item's new slot; callers depend on
        /// CanMoveItemUp/Down to keep newIndex in range.
        /// </summary>
        private void MoveSelectedItem(
            int newIndex)
        {
            var currentIndex = SelectedIncludedIndex;

            included.Move(
                currentIndex,
                newIndex);

            SelectedIncludedIndex = newIndex;

            RaiseSelectionChanged();
        }

        private bool CanExclude()
        {
            return SelectedIncluded != null;
        }

        private bool CanInclude()
        {
            return SelectedExcluded != null;
        }

        private bool CanExcludeAll()
        {
            return included.Any();
        }

        private void ExcludeAll()
        {
            MoveAll(
                included,
                excluded);
        }

        private bool CanIncludeAll()
        {
            return excluded.Any();
        }

        private void IncludeAll()
        {
            MoveAll(
                excluded,
                included);
        }

        /// <summary>
        /// Appends each source item to the end of target in source order and then empties source;
        /// source and target must be different collections, since adding to the one being
        /// enumerated would throw. Selections are left unchanged.
        /// </summary>
        private void MoveAll(
            ObservableCollection<ISelectableValue> source,
            ObservableCollection<ISelectableValue> target)
        {
            foreach (var item in source)
            {
                target.Add(item);
            }

            source.Clear();

            RaiseSelectionChanged();
        }

        /// <summary>
        /// The item is captured first because ExcludeItem leaves SelectedIncluded unchanged;
        /// selecting it on the excluded side then clears SelectedIncluded, so the same item stays
        /// highlighted in its new list.
        /// </summary>
        private void Exclude()
        {
            var selected = SelectedIncluded;

            ExcludeItem(SelectedIncluded);

            SelectedExcluded = selected;
        }

        /// <summary>
        /// Same steps as Exclude in the other direction: capture, move, then select the item in the
        /// included list.
        /// </summary>
        private void Include()
        {
            var selected = SelectedExcluded;

            IncludeItem(SelectedExcluded);

            SelectedIncluded = selected;
        }

        private void IncludeItem(
            ISelectableValue item)
        {
            MoveItem(
                item,
                excluded,
                included);
        }

        private void ExcludeItem(
            ISelectableValue item)
        {
            MoveItem(
                item,
                included,
                excluded);
        }

        /// <summary>
        /// An item that is not in source is ignored and no notification is raised; otherwise it
        /// leaves source and is appended to the end of target, so an item that comes back lands
        /// after the items already there.
        /// </summary>
        private void MoveItem(
            ISelectableValue item,
            ObservableCollection<ISelectableValue> source,
            ObservableCollection<ISelectableValue> target)
        {
            if (!source.Contains(
                    item))
            {
                return;
            }

            var result =
                source.Remove(
                    item);

            target.Add(
                item);

            RaiseSelectionChanged();
        }

        /// <summary>
        /// Rebuilds both lists: the context supplies every candidate for zTransformIndex, and items
        /// only decides which of them start out included.
        /// </summary>
        public void InitData(
            ITransformAnalysisContext context,
            int zTransformIndex,
            TransformContentReportContent[] items)
        {
            Context = context;

            ZTransformIndex = zTransformIndex;

            ClearItems();

            LoadItems(
                items);
        }

        private void ClearItems()
        {
            excluded.Clear();
            included.Clear();
        }

        /// <summary>
        /// Included order follows the context's candidate order, not the order of contentItems; for
        /// example, candidates A, B, C with content ItemIds C and A give included A, C and excluded
        /// B.
        /// </summary>
        private void LoadItems(
            TransformContentReportContent[] contentItems)
        {
            var items = Context.GetTransformReportItems(ZTransformIndex);

            foreach (var i in items)
            {
                (IsIncluded(i, contentItems)
                    ? included : excluded).Add(i);
            }
        }

        /// <summary>
        /// Each included item becomes an entry whose ItemId is its Value and whose Include is true,
        /// and excluded items produce no entry; with included A, C the result is two entries, A
        /// then C.
        /// </summary>
        public TransformContentReportContent[] GetData()
        {
            return
                included.Select(new Func<ISelectableValue, TransformContentReportContent>(ToReportContent)).ToArray();
        }

        private NormeRex.Data.Xml.TransformContentReportContent
            ToReportContent(ISelectableValue item)
        {
            return new TransformContentReportContent
            {
                ItemId = item.Value,

                Include = true
            };
        }

        /// <summary>
        /// Joins the included values in list order, for example "A, C"; an empty included list
        /// gives "(None)".
        /// </summary>
        public string GetSummary()
        {
            if (included.Any() == false)
            {
                return "(None)";
            }

            const string separator = ", ";
            var values = included;
            var getValue = new Func<ISelectableValue, string>(value => value.Value);

            return string.Join(separator, values.Select(getValue));
        }

        /// <summary>
        /// Matches ItemId to Value by exact, case-sensitive string equality; a null content array
        /// leaves every item excluded, and duplicate ItemIds still add the item only once.
        /// </summary>
        private static bool IsIncluded(ISelectableValue item, TransformContentReportContent[] contentItems)
        {
            if (contentItems != null)
            {
                return
                    contentItems.Any(
                        content =>
                        string.Equals(content.ItemId, item.Value));
            }

            return false;
        }
    }
}
#pragma warning restore 649
