/*
 * A WPF control whose template holds two lists, excluded and included, plus buttons that move
 * ISelectableItem entries between the two bound collections and reorder the included one.
 * OnApplyTemplate finds the named parts and hooks their events. The click handlers change the
 * collections in place through MoveContent or MoveUp, then raise ItemIncluded, ItemExcluded or
 * IncludedItemMoved with NotifyCollectionChangedEventArgs describing what changed. ToggleButtons
 * sets the add-all and remove-all buttons after content changes; the selection handlers set the
 * per-item buttons. Selecting a row in one list clears the selection in the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NormeRex.PlugIns.Interfaces.Desktop;

namespace NormeRex.MatrixTransform.EditorControl.Controls
{
    /// <summary>
    /// These names are the ones GetTemplateChild looks up in OnApplyTemplate; a template without
    /// one of them leaves the matching field null.
    /// </summary>
    [TemplatePart(Name = "RemoveAllButton", Type = typeof (Button))]
    [TemplatePart(Name = "AddAllButton", Type = typeof (Button))]
    [TemplatePart(Name = "IncludedList", Type = typeof (ListView))]
    [TemplatePart(Name = "IncludeButton", Type = typeof (Button))]
    [TemplatePart(Name = "ExcludedList", Type = typeof (ListView))]
    [TemplatePart(Name = "ExcludeButton", Type = typeof (Button))]
    [TemplatePart(Name = "MoveDownButton", Type = typeof (Button))]
    [TemplatePart(Name = "MoveUpButton", Type = typeof (Button))]
    public class ReportContentSelectorControl : Control
    {
        /// <summary>
        /// The included-list part; its SelectedIndex drives the exclude, move-up and move-down
        /// actions.
        /// </summary>
        private ListView _includedListView;

        /// <summary>
        /// The excluded-list part; its SelectedItem is what the include button moves.
        /// </summary>
        private ListView _excludedListView;

        private Button _includeButton;

        private Button _excludeButton;

        private Button _moveUpButton;

        private Button _moveDownButton;

        private Button _addAllButton;

        private Button _removeAllButton;

        /// <summary>
        /// Binds two-way by default, and each new value reruns ToggleButtons. MoveContent only acts
        /// when the value implements ICollection&lt;ISelectableItem&gt;, and MoveUp only when it is
        /// an ObservableCollection&lt;ISelectableItem&gt;.
        /// </summary>
        public static readonly DependencyProperty IncludedContentProperty = DependencyProperty.Register(
            "IncludedContent", typeof (IEnumerable), typeof (ReportContentSelectorControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                          OnIncludedContentChanged));

        /// <summary>
        /// The counterpart of IncludedContent, with the same two-way default, change callback and
        /// collection-type rules.
        /// </summary>
        public static readonly DependencyProperty ExcludedContentProperty = DependencyProperty.Register(
            "ExcludedContent", typeof (IEnumerable), typeof (ReportContentSelectorControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                          OnExcludedContentChanged));

        /// <summary>
        /// A plain bool dependency property defaulting to false, with no change callback.
        /// </summary>
        public static readonly DependencyProperty CanEditProperty = DependencyProperty.Register(
            "CanEdit", typeof (bool), typeof (ReportContentSelectorControl), new PropertyMetadata(false));


        /// <summary>
        /// Makes the theme style keyed on this type supply the default template.
        /// </summary>
        static ReportContentSelectorControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (ReportContentSelectorControl),
                                                     new FrameworkPropertyMetadata(typeof (ReportContentSelectorControl
                                                         )));
        }

        /// <summary>
        /// Runs after the new value is stored, so ToggleButtons sees the new collection.
        /// </summary>
        private static void OnIncludedContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ReportContentSelectorControl) d;
            control.ToggleButtons();
        }

        public IEnumerable IncludedContent
        {
            get { return (IEnumerable) GetValue(IncludedContentProperty); }
            set { SetValue(IncludedContentProperty, value); }
        }

        private static void OnExcludedContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ReportContentSelectorControl) d;
            control.ToggleButtons();
        }

        public IEnumerable ExcludedContent
        {
            get { return (IEnumerable) GetValue(ExcludedContentProperty); }
            set { SetValue(ExcludedContentProperty, value); }
        }

        public bool CanEdit
        {
            get { return (bool) GetValue(CanEditProperty); }
            set { SetValue(CanEditProperty, value); }
        }

        /// <summary>
        /// The template can be applied more than once, so each old part is unhooked before its
        /// replacement is fetched; otherwise the replaced elements would keep calling these
        /// handlers.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (_includedListView != null)
            {
                // Detaches the old list from its items before the new template's list takes over.
                _includedListView.ItemsSource = null;
                _includedListView.SelectionChanged -= IncludedListViewOnSelectionChanged;
            }

            _includedListView = GetTemplateChild("IncludedList") as ListView;

            if (_includedListView != null)
            {
                _includedListView.SelectionChanged += IncludedListViewOnSelectionChanged;
            }

            if (_excludedListView != null)
            {
                _excludedListView.ItemsSource = null;
                _excludedListView.SelectionChanged -= ExcludedListViewOnSelectionChanged;
            }

            _excludedListView = GetTemplateChild("ExcludedList") as ListView;

            if (_excludedListView != null)
            {
                _excludedListView.SelectionChanged += ExcludedListViewOnSelectionChanged;
            }

            if (_includeButton != null)
            {
                _includeButton.Click -= IncludeButtonOnClick;
            }

            _includeButton = GetTemplateChild("IncludeButton") as Button;

            if (_includeButton != null)
            {
                _includeButton.Click += IncludeButtonOnClick;
            }

            if (_excludeButton != null)
            {
                _excludeButton.Click -= ExcludeButtonOnClick;
            }

            _excludeButton = GetTemplateChild("ExcludeButton") as Button;

            if (_excludeButton != null)
            {
                _excludeButton.Click += ExcludeButtonOnClick;
            }

            if (_moveUpButton != null)
            {
                _moveUpButton.Click -= MoveUpButtonOnClick;
            }

            _moveUpButton = GetTemplateChild("MoveUpButton") as Button;

            if (_moveUpButton != null)
            {
                _moveUpButton.Click += MoveUpButtonOnClick;
            }

            if (_moveDownButton != null)
            {
                _moveDownButton.Click -= MoveDownButtonOnClick;
            }

            _moveDownButton = GetTemplateChild("MoveDownButton") as Button;

            if (_moveDownButton != null)
            {
                _moveDownButton.Click += MoveDownButtonOnClick;
            }

            if (_addAllButton != null)
            {
                _addAllButton.Click -= AddAllButtonOnClick;
            }

            _addAllButton = GetTemplateChild("AddAllButton") as Button;

            if (_addAllButton != null)
            {
                _addAllButton.Click += AddAllButtonOnClick;
            }

            if (_removeAllButton != null)
            {
                _removeAllButton.Click -= RemoveButtonOnClick;
            }

            _removeAllButton = GetTemplateChild("RemoveAllButton") as Button;

            if (_removeAllButton != null)
            {
                _removeAllButton.Click += RemoveButtonOnClick;
            }

            // Content change callbacks that ran before any template existed returned early in
            // ToggleButtons, so the add-all and remove-all states are set here once the parts
            // exist.
            ToggleButtons();
        }

        /// <summary>
        /// Enables move-up only when the selection is below the first row, and move-down only when
        /// it is above the last row. Example: with 3 items, index 2 enables up but not down, since
        /// 2 &lt; 3 - 1 is false; with index -1 up, down and exclude are all disabled.
        /// </summary>
        private void IncludedListViewOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the other list raises its SelectionChanged, which sees -1 and so does not
            // clear this list back; there is no loop.
            if (_includedListView.SelectedIndex > -1)
            {
                _excludedListView.SelectedIndex = -1;
            }

            _moveUpButton.IsEnabled = _includedListView.SelectedIndex > 0;
            _moveDownButton.IsEnabled = _includedListView.SelectedIndex > -1 &&
                                        _includedListView.SelectedIndex < _includedListView.Items.Count - 1;
            _excludeButton.IsEnabled = _includedListView.SelectedIndex > -1;

            // Keeps the selected row visible, which matters after MoveUp reselects a row at a new
            // position.
            _includedListView.ScrollIntoView(_includedListView.SelectedItem);
        }

        /// <summary>
        /// Only the include button depends on the excluded selection; the all-buttons are left to
        /// ToggleButtons.
        /// </summary>
        private void ExcludedListViewOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_excludedListView.SelectedIndex > -1)
            {
                _includedListView.SelectedIndex = -1;
            }

            _includeButton.IsEnabled = _excludedListView.SelectedIndex > -1;
        }

        /// <summary>
        /// Moves the selected excluded item into IncludedContent and reports it as an Add with no
        /// index.
        /// </summary>
        private void IncludeButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            if (_excludedListView.SelectedItem == null)
            {
                return;
            }

            var items = new List<ISelectableItem> { (ISelectableItem) _excludedListView.SelectedItem };

            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                                                            items);

            MoveContent(items, true);

            // Selects the last row, where ICollection.Add appends in a list-backed collection, so
            // the moved item stays selected.
            _includedListView.SelectedIndex = _includedListView.Items.Count - 1;

            var handler = ItemIncluded;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Moves the selected included item back into ExcludedContent and reports it as a Remove.
        /// </summary>
        private void ExcludeButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            if (_includedListView.SelectedItem == null)
            {
                return;
            }

            var items = new List<ISelectableItem> { (ISelectableItem) _includedListView.SelectedItem };

            // The old index is captured before MoveContent runs, while SelectedIndex still points
            // at the item being removed.
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,
                                                            items, _includedListView.SelectedIndex);

            MoveContent(items, false);

            _excludedListView.SelectedIndex = _excludedListView.Items.Count - 1;

            var handler = ItemExcluded;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// MoveUp(true) moves the selected included item one row toward the top.
        /// </summary>
        private void MoveUpButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
                MoveUp(true);
        }

        private void MoveDownButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // MoveUp(false) moves it one row toward the bottom.
            MoveUp(false);
        }

        private void AddAllButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Copies the items first, because MoveContent removes from ExcludedContent while
            // looping over this list; looping over the bound collection itself would change it
            // during enumeration. Entries that are not ISelectableItem are left where they are.
            var items = new List<ISelectableItem>(ExcludedContent.OfType<ISelectableItem>());

            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                                                            items);

            MoveContent(items, true);

            var handler = ItemIncluded;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void RemoveButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Copies for the same reason as add-all; this Remove args carries no index because the
            // items may come from many positions.
            var items = new List<ISelectableItem>(IncludedContent.OfType<ISelectableItem>());

            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,
                                                            items);

            MoveContent(items, false);

            var handler = ItemExcluded;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// add true moves items from ExcludedContent to IncludedContent, and false moves them the
        /// other way. If either side is not an ICollection&lt;ISelectableItem&gt;, nothing moves.
        /// </summary>
        private void MoveContent(IEnumerable<ISelectableItem> items, bool add)
        {
            var fromList = (add ? ExcludedContent : IncludedContent) as ICollection<ISelectableItem>;
            var toList = (add ? IncludedContent : ExcludedContent) as ICollection<ISelectableItem>;

            if (fromList == null || toList == null)
            {
                return;
            }

            foreach (var item in items)
            {
                // The item is appended to the target whatever Remove returns.
                var removed = fromList.Remove(item);
                toList.Add(item);
            }

            // Needed because changing a collection in place does not replace the property value,
            // so the content change callbacks do not fire.
            ToggleButtons();
        }

        /// <summary>
        /// Moves the selected included item one place; up subtracts one from the index and down
        /// adds one. Example: with 4 items, index 0 moving up gives -1 and returns, index 3 moving
        /// down gives 4, which is not below 4, and returns, and index 2 moving down gives 3, which
        /// is moved.
        /// </summary>
        private void MoveUp(bool up)
        {
        if (_includedListView.SelectedItem == null)
            {
                return;
            }

            var currentIndex = _includedListView.SelectedIndex;
            var newIndex = up ? currentIndex - 1 : currentIndex+1;

            var list = IncludedContent as ObservableCollection<ISelectableItem>;

            if (list == null || newIndex < 0 || newIndex >= list.Count)
            {
                return;
            }

            // Built before the move with the item, its new index and its old index, in that
            // constructor order.
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move,
                                                            _includedListView.SelectedItem, newIndex,
                                                            currentIndex);

            // ObservableCollection.Move shifts the item and raises the collection's own Move
            // notification.
            list.Move(currentIndex, newIndex);

            var handler = IncludedItemMoved;
            if (handler != null)
            {
                handler(this, args);
            }

            // Passing through -1 makes the next assignment a real change, because setting an index
            // the list already holds raises no SelectionChanged. That event recomputes the move
            // buttons and scrolls the item into view.
            _includedListView.SelectedIndex = -1;
            _includedListView.SelectedIndex = newIndex;
        }

        #region Events

        /// <summary>
        /// Raised after a single include or an add-all, with Add args listing the moved items.
        /// </summary>
        public event EventHandler<NotifyCollectionChangedEventArgs> ItemIncluded;

        /// <summary>
        /// Raised after a single exclude, whose args carry the item's old index, or after a
        /// remove-all, whose args do not.
        /// </summary>
        public event EventHandler<NotifyCollectionChangedEventArgs> ItemExcluded;

        /// <summary>
        /// Raised after a reorder, with Move args giving the new and old index.
        /// </summary>
        public event EventHandler<NotifyCollectionChangedEventArgs> IncludedItemMoved;

        #endregion


        #region Button logic

        /// <summary>
        /// Enables add-all when ExcludedContent has at least one ISelectableItem, and remove-all
        /// when IncludedContent has one.
        /// </summary>
        private void ToggleButtons()
        {
            // Returns before the template is applied.
            if (_addAllButton == null || _removeAllButton == null)
            {
                return;
            }

            // Reads the content properties, which already hold the new collection when a change
            // callback runs. An empty or non-ISelectableItem source disables the button.
            _addAllButton.IsEnabled = ExcludedContent != null &&
                                      ExcludedContent.OfType<ISelectableItem>().Any();

            // Mirrors the add-all rule for the included side.
            _removeAllButton.IsEnabled = IncludedContent != null &&
                                         IncludedContent.OfType<ISelectableItem>().Any();
        }

        #endregion
    }
}
