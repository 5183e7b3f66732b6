/*
 * Edits an ordered list of sample-label rules in a templated ListView, letting the user add,
 * remove and reorder rows and widen two optional columns. OnApplyTemplate finds the named template
 * parts and wires their handlers. Each button handler changes the ItemsSource collection directly,
 * then raises RuleAdded, RuleRemoved or RuleMoved with matching collection-change arguments. The
 * list's selection decides which buttons are enabled and, one dispatcher pass later, which text
 * box in the selected row gets focus. A tip panel replaces the list while it is empty and CanEdit
 * is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Behaviours;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Controls
{
    public class SampleReportLabelEditor : ItemsControl
    {
        #region Events

        /// <summary>
        /// Each of these is raised after the ItemsSource collection has already been changed, with
        /// arguments built from the selected item and its indexes.
        /// </summary>
        public event EventHandler<NotifyCollectionChangedEventArgs> RuleAdded;
        public event EventHandler<NotifyCollectionChangedEventArgs> RuleRemoved;
        public event EventHandler<NotifyCollectionChangedEventArgs> RuleMoved;

        #endregion

        #region DependencyProperties

        /// <summary>
        /// There is no change callback, so a new value only affects the tip panel on the next add,
        /// remove or template apply.
        /// </summary>
        public static readonly DependencyProperty CanEditProperty =
            DependencyProperty.Register(
                nameof(CanEdit), typeof(bool), typeof(SampleReportLabelEditor),
                new PropertyMetadata(false));

        #endregion

        #region Public Properties

        public bool CanEdit
        {
            get => (bool)GetValue(CanEditProperty);
            set => SetValue(CanEditProperty, value);
        }

        /// <summary>
        /// These are looked up by name in OnApplyTemplate and are null if the template lacks a
        /// part.
        /// </summary>
        private ListView RulesListView { get; set; }
        private Button AddButton { get; set; }
        private Button RemoveButton { get; set; }
        private Button ExpandButton { get; set; }
        private Button MoveUpButton { get; set; }
        private Button MoveDownButton { get; set; }
        private NotificationPanel TipPanel { get; set; }

        /// <summary>
        /// Starts collapsed and flips only through the expand button.
        /// </summary>
        public bool IsExpanded { get; private set; } = false;
        public string ConditionColumnHeader { get; set; }
        public string DefaultExpression { get; set; }
        public bool IncludeSampleTypes { get; set; }
        /// <summary>
        /// Passed unchanged to every new SampleLabelViewModel created by the add button.
        /// </summary>
        public IEnumerable<ISelectableItem> SampleTypes { get; set; }

        #endregion

        #region Private or Internal

        private const string MoreLabel = "More >>";
        private const string LessLabel = "<< Less";
        private const int ColumnWidth = 144;

        #endregion

        #region Constructor

        /// <summary>
        /// Makes the control look up its default style, and so its template, by its own type.
        /// </summary>
        static SampleReportLabelEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SampleReportLabelEditor),
                new FrameworkPropertyMetadata(typeof(SampleReportLabelEditor)));
        }

        public SampleReportLabelEditor()
        { }

        #endregion

        #region ApplyTemplate

        /// <summary>
        /// Can run more than once. Each part found earlier has its handler detached before the new
        /// part is fetched, so an old template's controls stop driving this control.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            if (RulesListView != null)
            {
                RulesListView.ItemsSource = null;
                RulesListView.SelectionChanged -= RulesListViewOnSelectionChanged;
            }

            RulesListView = GetTemplateChild("RulesList") as ListView;
            // Reads ConditionColumnHeader only here, so it must be set before the template is
            // applied to show up in column 0.
            SetGridColumnHeaders();

            if (RulesListView != null)
            {
                // The inner list shows the control's own ItemsSource, so every handler below edits
                // that same collection.
                RulesListView.ItemsSource = ItemsSource;
                RulesListView.SelectionChanged += RulesListViewOnSelectionChanged;
            }

            if (AddButton != null)
            {
                AddButton.Click -= AddButtonOnClick;
            }

            AddButton = GetTemplateChild("AddButton") as Button;
            if (AddButton != null)
            {
                AddButton.Click += AddButtonOnClick;
            }

            if (RemoveButton != null)
            {
                RemoveButton.Click -= RemoveButtonOnClick;
            }

            RemoveButton = GetTemplateChild("RemoveButton") as Button;
            if (RemoveButton != null)
            {
                RemoveButton.Click += RemoveButtonOnClick;
            }

            if (MoveUpButton != null)
            {
                MoveUpButton.Click -= MoveUpButtonOnClick;
            }

            MoveUpButton = GetTemplateChild("MoveUpButton") as Button;
            if (MoveUpButton != null)
            {
                MoveUpButton.Click += MoveUpButtonOnClick;
            }

            if (MoveDownButton != null)
            {
                MoveDownButton.Click -= MoveDownButtonOnClick;
            }

            MoveDownButton = GetTemplateChild("MoveDownButton") as Button;
            if (MoveDownButton != null)
            {
                MoveDownButton.Click += MoveDownButtonOnClick;
            }

            if (ExpandButton != null)
            {
                ExpandButton.Click -= ToggleExpandButtonClick;
            }

            ExpandButton = GetTemplateChild("ExpandButton") as Button;
            if (ExpandButton != null)
            {
                ExpandButton.Click += ToggleExpandButtonClick;
                ExpandButton.Content = MoreLabel;
            }

            TipPanel = GetTemplateChild("TipPanel") as NotificationPanel;
            if (TipPanel != null)
            {
                // Sets the panel's starting visibility once the list and panel are both known.
                SwapTipPanelAndListVisability();
            }
        }

        #endregion

        #region Private Event Handlers

        private void ToggleExpandButtonClick(object sender, RoutedEventArgs e)
        {
            IsExpanded = !IsExpanded;
            // The column at index 5 is the sample-types column, which only opens when sample types
            // are included, and index 6 the highlight column, which opens on expansion alone, as the
            // view models tie visibility; the first width is the one for index 5. Both indexes
            // assume the GridView has at least seven columns.
            var highlightColumnsWidth = IsExpanded && IncludeSampleTypes ? ColumnWidth : 0;
            var sampleTypesColumnWidth = IsExpanded ? ColumnWidth : 0;

            // A width of 0 hides a column, and 144 shows it.
            if (RulesListView?.View is GridView gridView)
            {
                gridView.Columns[5].Width = highlightColumnsWidth;
                gridView.Columns[6].Width = sampleTypesColumnWidth;
            }

            // Every item is cast to SampleLabelViewModel. Its visibility flags are kept in step
            // with the column widths, and new rows get the same flags in AddButtonOnClick.
            foreach (SampleLabelViewModel viewModel in ItemsSource)
            {
                viewModel.IsHighlightColumnVisible = IsExpanded;
                viewModel.IsSampleTypesColumnVisible = IncludeSampleTypes && IsExpanded;
            }

            if (ExpandButton != null)
            {
                ExpandButton.Content = IsExpanded ? LessLabel : MoreLabel;
            }
        }

        private void RulesListViewOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Up needs a row above the selection and down a row below it. With three rows and
            // index 2 selected, up is enabled and down is not. Remove needs any selection.
            MoveUpButton.IsEnabled = RulesListView.SelectedIndex > 0;
            MoveDownButton.IsEnabled = RulesListView.SelectedIndex > -1 &&
                                       RulesListView.SelectedIndex < RulesListView.Items.Count - 1;
            RemoveButton.IsEnabled = RulesListView.SelectedIndex > -1;

            // The queued work only posts back to the dispatcher, so focusing runs in a later
            // dispatcher pass, after this selection change has finished.
            ThreadPool.QueueUserWorkItem(_ => { Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(FocusOnListViewCell)); });
        }

        private void AddButtonOnClick(object sender, RoutedEventArgs e)
        {
            // The add is skipped silently when ItemsSource is not an ICollection of
            // SampleLabelViewModel.
            if (!(ItemsSource is ICollection<SampleLabelViewModel> list))
                return;
            // The new row takes the current expansion state, so its optional columns match the
            // rows already shown.
            var newSampleLabelViewModel = new SampleLabelViewModel(DefaultExpression, SampleTypes,
                IsExpanded && IncludeSampleTypes, IsExpanded);
            var eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                newSampleLabelViewModel);
            list.Add(newSampleLabelViewModel);
            RuleAdded?.Invoke(this, eventArgs);
            // Layout is brought up to date before the new last row is selected and scrolled to.
            RulesListView.UpdateLayout();
            RulesListView.SelectedIndex = list.Count - 1;
            RulesListView.ScrollIntoView(RulesListView.SelectedItem);
            // The first rule added hides the tip panel.
            SwapTipPanelAndListVisability();
        }

        private void RemoveButtonOnClick(object sender, RoutedEventArgs e)
        {
            if (!(ItemsSource is ICollection<SampleLabelViewModel> list))
                return;
            if (!(RulesListView.SelectedItem is SampleLabelViewModel sampleLabelViewModel))
                return;
            // Captured before removal, because the selected index is not available once the item
            // is gone.
            var eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,
                sampleLabelViewModel, RulesListView.SelectedIndex);
            var _ = list.Remove(sampleLabelViewModel);
            RuleRemoved?.Invoke(this, eventArgs);
            // Removing the last rule shows the tip again if CanEdit is true.
            SwapTipPanelAndListVisability();
        }

        private void MoveUpButtonOnClick(object sender, RoutedEventArgs e)
        {
            MoveSelectedRow(true);
        }

        private void MoveDownButtonOnClick(object sender, RoutedEventArgs e)
        {
            MoveSelectedRow(false);
        }

        #endregion

        #region Private Methods

        private void SetGridColumnHeaders()
        {
            if (RulesListView?.View is GridView gridView)
                gridView.Columns[0].Header = ConditionColumnHeader;
        }

        /// <summary>
        /// Uses Move, so this needs an ObservableCollection, whereas add and remove only need an
        /// ICollection.
        /// </summary>
        private void MoveSelectedRow(bool moveUp)
        {
            if (!(ItemsSource is ObservableCollection<SampleLabelViewModel> list) ||
                RulesListView.SelectedItem == null)
                return;
            var currentIndex = RulesListView.SelectedIndex;
            var newIndex = moveUp ? currentIndex - 1 : currentIndex + 1;
            // Guards the ends. For example, moving up from index 0 gives -1, and nothing changes.
            if (newIndex < 0 || newIndex > list.Count - 1) return;
            // Move arguments take the new index before the old one, so moving index 2 up reports 1
            // as the new index and 2 as the old.
            var eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move,
                RulesListView.SelectedItem, newIndex, currentIndex);
            list.Move(currentIndex, newIndex);
            RuleMoved?.Invoke(this, eventArgs);
            // Reselects the moved row at its new position so that repeated clicks keep moving the
            // same rule.
            RulesListView.SelectedIndex = newIndex;
        }

        private void SwapTipPanelAndListVisability()
        {
            if (TipPanel == null || RulesListView == null)
                return;

            // A count of zero alone is not enough; the tip is shown only while editing is allowed.
            TipPanel.Visibility = RulesListView.Items.Count <= 0 && CanEdit
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        // jump into edit mode if it has been iniated by a mouseover on the textbox that then caused the row to be selected
        private void FocusOnListViewCell()
        {
            // A cleared selection leaves focus where it is.
            if (RulesListView.SelectedIndex == -1)
                return;

            // The selected row's container may not have been generated yet; if so, nothing is
            // focused.
            var listViewItem = (ListViewItem)RulesListView.ItemContainerGenerator.ContainerFromIndex(RulesListView.SelectedIndex);
            if (listViewItem == null)
                return;
            
            // Index 1 picks the second TextBox found in the row, and index 0 the first. If the
            // second already has focus, its text is selected and the first is left alone.
            var previewTextBox = listViewItem.FindVisualChild<TextBox>(1);
            if (previewTextBox != null && previewTextBox.IsFocused)
            {
                previewTextBox.SelectAll();
                return;
            }

            var editableTextBox = listViewItem.FindVisualChild<TextBox>(0);
            if (editableTextBox == null)
                return;

            // Focus is requested only when needed, but the text is selected either way, so the
            // whole value can be overtyped.
            if (!editableTextBox.IsFocused)
                editableTextBox.Focus();
            editableTextBox.SelectAll();
        }
        #endregion
    }
}
