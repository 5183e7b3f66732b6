/*
 * A WPF ItemsControl that edits an ordered list of rules through a templated ListView and add,
 * remove, move-up, move-down and expand buttons. OnApplyTemplate looks up the named template parts
 * and wires their handlers, unhooking any parts from an earlier template first. The button
 * handlers change the control's ItemsSource directly and then raise RuleAdded, RuleRemoved or
 * RuleMoved with arguments built before the change. A selection change updates which buttons are
 * enabled and defers focusing and selecting the text in the selected row. ConditionColumnHeader is
 * read only in OnApplyTemplate, so it must be set before the template is applied to reach the
 * header.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using NormeRex.Common.Desktop.Notifications;
using NormeRex.PlugIns.Interfaces.Desktop;

namespace NormeRex.MatrixTransform.EditorControl.Controls
{
    /// <summary>
    ///     A control that provides the report label editor interface.
    /// </summary>
    public class SampleReportLabelEditor : ItemsControl
    {
        /// <summary>
        /// Get or sets whether the control can be edited.
        /// </summary>
        public static readonly DependencyProperty CanEditProperty = DependencyProperty.Register(
            "CanEdit",
            typeof(bool),
            typeof(SampleReportLabelEditor),
            new PropertyMetadata(false));

        // component elements
        private ListView _headersListView;
        private ListView _rulesListView;
        private Button _addButton;
        private Button _removeButton;
        private Button _expandButton;
        private Button _moveUpButton;
        private Button _moveDownButton;
        private NotificationPanel _tipPanel;

        static SampleReportLabelEditor()
        {
            // Makes WPF look up the default style keyed by this type, whose template must supply
            // the named parts used below.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SampleReportLabelEditor), new FrameworkPropertyMetadata(typeof(SampleReportLabelEditor)));
        }

        /// <summary>
        /// 144 pixels is the width that expanded columns 5 and 6 get; a width of 0 hides them.
        /// </summary>
        private readonly int _lockColumnWidth = 120 + 24; // width + margin
        /// <summary>
        /// These strings become the expand button's Content, not its tooltip.
        /// </summary>
        private const string _expandToolTip = "More >>";
        private const string _contractToolTip = "<< Less";

        // fields
        private bool _isExpanded;
        /// <summary>
        /// ConditionColumnHeader becomes the header of column 0; DefaultExpression is passed to
        /// every rule the add button creates.
        /// </summary>
        private string _conditionColumnHeader, _defaultExpression;
        private bool _includeSampleTypes;
        /// <summary>
        /// Passed to the constructor of every new rule.
        /// </summary>
        private IEnumerable<ISelectableItem> _itemsCollection;

        /// <summary>
        /// Each event is raised after the collection has already been changed.
        /// </summary>
        public event EventHandler<NotifyCollectionChangedEventArgs> RuleAdded;
        public event EventHandler<NotifyCollectionChangedEventArgs> RuleRemoved;
        public event EventHandler<NotifyCollectionChangedEventArgs> RuleMoved;

        public SampleReportLabelEditor()
            : base()
        {
        }

        public bool CanEdit
        {
            get { return (bool)GetValue(CanEditProperty); }
            set { SetValue(CanEditProperty, value); }
        }

        /// <summary>
        /// Read-only from outside; only the expand button toggles it, and new rules take their
        /// column flags from it.
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
        }

        public string ConditionColumnHeader
        {
            get { return _conditionColumnHeader; }
            set { _conditionColumnHeader = value; }
        }

        public string DefaultExpression
        {
            get { return _defaultExpression; }
            set { _defaultExpression = value; }
        }

        public bool IncludeSampleTypes
        {
            get { return _includeSampleTypes; }
            set { _includeSampleTypes = value; }
        }

        public IEnumerable<ISelectableItem> ItemsCollection
        {
            get { return _itemsCollection; }
            set { _itemsCollection = value; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // get the template elements
            _headersListView = GetTemplateChild("HeadersList") as ListView;
            // The header text is copied here only, so later changes to ConditionColumnHeader do
            // not show until the template is applied again.
            UpdateColumnHeaders();

            if (_rulesListView != null)
            {
                // Detaches the list from the previous template so it stops showing the rules and
                // stops calling the selection handler.
                _rulesListView.ItemsSource = null; 
                _rulesListView.SelectionChanged -= RulesListViewOnSelectionChanged;
            }
            
            _rulesListView = GetTemplateChild("RulesList") as ListView;
            if (_rulesListView != null)
            {
                // The rules list shares this control's ItemsSource, so the button handlers edit
                // the same collection the list displays.
                _rulesListView.ItemsSource = ItemsSource; 
                _rulesListView.SelectionChanged += RulesListViewOnSelectionChanged;
            }

            if (_addButton != null)
            {
                _addButton.Click -= AddButtonOnClick;
            }
            _addButton = GetTemplateChild("AddButton") as Button;
            if (_addButton != null)
            {
                _addButton.Click += AddButtonOnClick;
            }

            if (_removeButton != null)
            {
                _removeButton.Click -= RemoveButtonOnClick;
            }
            _removeButton = GetTemplateChild("RemoveButton") as Button;
            if (_removeButton != null)
            {
                _removeButton.Click += RemoveButtonOnClick;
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

            if (_expandButton != null)
            {
                _expandButton.Click -= ToggleExpandButtonClick;
            }
            _expandButton = GetTemplateChild("ExpandButton") as Button;
            if (_expandButton != null)
            {
                _expandButton.Click += ToggleExpandButtonClick;
                // Sets the starting label on the button.
                _expandButton.Content = _expandToolTip;
            }

            // The tip panel has no handlers, so it is simply replaced without any unhooking.
            _tipPanel = GetTemplateChild("TipPanel") as NotificationPanel;
            if (_tipPanel != null)
            {
                UpdateNotificationPanelVisibility();
            }
        }

        private void ToggleExpandButtonClick(object sender, RoutedEventArgs e)
        {
            // With IncludeSampleTypes true, expanding sets both columns to 144 and collapsing sets
            // both to 0; with it false, column 5 stays 0 and only column 6 toggles between 0 and
            // 144.
            _isExpanded = !_isExpanded;
            int tumorMassValueWidth = IncludeSampleTypes && _isExpanded ? _lockColumnWidth : 0;
            int highlightWidth = _isExpanded ? _lockColumnWidth : 0;

            // The header list and the rules list are given the same widths so that the headers
            // stay aligned with the row columns.
            var smallRulesListModeView = _headersListView?.View as GridView;
            if (smallRulesListModeView != null)
            {
                smallRulesListModeView.Columns[5].Width = tumorMassValueWidth;
                smallRulesListModeView.Columns[6].Width = highlightWidth;
            }

            var rulesListModeView = _rulesListView?.View as GridView;
            if (rulesListModeView != null)
            {
                rulesListModeView.Columns[5].Width = tumorMassValueWidth;
                rulesListModeView.Columns[6].Width = highlightWidth;
            }

            // Each rule's flags are set to match the new column widths, using the same rule that
            // AddButtonOnClick applies to new rules.
            foreach (SampleReportLabelPanelEditor.Rule rule in ItemsSource)
            {
                rule.IsHighlightColumnVisible = _isExpanded;
                rule.IsSampleTypesColumnVisible = IncludeSampleTypes && _isExpanded;
            }

            if (_expandButton != null)
            {
                _expandButton.Content = _isExpanded ? _contractToolTip : _expandToolTip;
            }
        }

        private void RulesListViewOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Example with 3 items: SelectedIndex 2 enables up and remove but not down, because 2
            // < 2 is false; SelectedIndex -1 disables all three buttons.
            _moveUpButton.IsEnabled = _rulesListView.SelectedIndex > 0;
            _moveDownButton.IsEnabled = _rulesListView.SelectedIndex > -1 && _rulesListView.SelectedIndex < (_rulesListView.Items.Count - 1);
            _removeButton.IsEnabled = _rulesListView.SelectedIndex > -1;

            // Queued to the thread pool and posted back to the dispatcher, so the text-box work
            // runs after the current selection-change handling has returned.
            ThreadPool.QueueUserWorkItem(_ => Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(OnTextSelectionSelectionChanged)));
        }

        private void AddButtonOnClick(object sender, RoutedEventArgs e)
        {
            // If ItemsSource is not a mutable collection of Rule, the click does nothing and no
            // event is raised.
            var rulesCollection = ItemsSource as ICollection<SampleReportLabelPanelEditor.Rule>;
            if (rulesCollection == null) return;

            // The new rule's column flags are IsExpanded && IncludeSampleTypes and IsExpanded,
            // matching what the expand toggle sets on existing rules.
            var rule = new SampleReportLabelPanelEditor.Rule(DefaultExpression, ItemsCollection, IsExpanded && IncludeSampleTypes, IsExpanded);
            var eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, rule);
            
            rulesCollection.Add(rule);
            RuleAdded?.Invoke(this, eventArgs);

            // Forces layout so the list has processed the new item before it is selected and
            // scrolled into view.
            _rulesListView.UpdateLayout();

            // Selects the last position, where list collections such as ObservableCollection place
            // the added rule; the selection handler then focuses the new row's label box.
            _rulesListView.SelectedIndex = (rulesCollection.Count - 1);
            _rulesListView.ScrollIntoView(_rulesListView.SelectedItem);

            UpdateNotificationPanelVisibility();
        }

        private void RemoveButtonOnClick(object sender, RoutedEventArgs e)
        {
            var rulesCollection = ItemsSource as ICollection<SampleReportLabelPanelEditor.Rule>;
            if (rulesCollection == null) return;

            var rule = _rulesListView.SelectedItem as SampleReportLabelPanelEditor.Rule;
            if (rule == null) return;

            // The index is captured before Remove, while the selection still points at the rule.
            var eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, rule, _rulesListView.SelectedIndex);
            bool removed = rulesCollection.Remove(rule);
            // Raised after the Remove call has run.
            RuleRemoved?.Invoke(this, eventArgs);

            UpdateNotificationPanelVisibility();
        }

        private void MoveUpButtonOnClick(object sender, RoutedEventArgs e)
        {
            MoveItem(true);
        }

        private void MoveDownButtonOnClick(object sender, RoutedEventArgs e)
        {
            MoveItem(false);
        }

        private void UpdateColumnHeaders()
        {
            var gridView = _headersListView?.View as GridView;
            if (gridView != null)
            {
                // Only the first column's header is set; the headers of the other columns come
                // from the template.
                gridView.Columns[0].Header = ConditionColumnHeader;
            }
        }

        private void MoveItem(bool isUp)
        {
            // Moving needs ObservableCollection.Move, a narrower requirement than the ICollection
            // used by add and remove; any other collection type leaves the order unchanged.
            var collection = ItemsSource as ObservableCollection<SampleReportLabelPanelEditor.Rule>;
            if (collection == null || _rulesListView.SelectedItem == null) return;

            int fromIndex = _rulesListView.SelectedIndex;
            int toIndex = isUp ? fromIndex - 1 : fromIndex + 1;
            // Example with 4 items: moving down from index 3 gives 4 > 3 and returns, and moving
            // up from index 0 gives -1 and returns.
            if (toIndex < 0 || toIndex > collection.Count - 1) return;

            // The Move constructor takes the new index before the old one, so toIndex comes before
            // fromIndex here.
            var eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, _rulesListView.SelectedItem, toIndex, fromIndex);
            collection.Move(fromIndex, toIndex);
            RuleMoved?.Invoke(this, eventArgs);

            // Reselects the moved rule at its new position, which also runs the selection handler
            // and updates the button states.
            _rulesListView.SelectedIndex = toIndex;
        }

        private void UpdateNotificationPanelVisibility()
        {
            if (_tipPanel == null) return;
            if (_rulesListView == null) return;

            // Shown only while there is at least one rule and CanEdit is true; removing the last
            // rule collapses it.
            _tipPanel.Visibility = _rulesListView.Items.Count > 0 && CanEdit ? Visibility.Visible : Visibility.Collapsed;
        }


        private void OnTextSelectionSelectionChanged()
        {
            if (_rulesListView.SelectedIndex == -1) return;

            // The container can be null if the row has not been generated yet; FindChild then
            // returns null and nothing is focused.
            var listViewItem = _rulesListView.ItemContainerGenerator.ContainerFromIndex(_rulesListView.SelectedIndex) as ListViewItem;
            var expressionTextBox = FindChild<TextBox>(listViewItem, "ExpressionTextBox");
            if (expressionTextBox != null)
            {
                // A focused expression box keeps the focus and only has its text selected; in
                // every other case the label box gets the focus and its text is selected.
                if (expressionTextBox.IsFocused)
                {
                    expressionTextBox.SelectAll();
                    return;
                }
            }

            var labelTextBox = FindChild<TextBox>(listViewItem, "LabelTextBox");
            if (labelTextBox != null)
            {
                if (!labelTextBox.IsFocused)
                {
                    labelTextBox.Focus();
                }
                labelTextBox.SelectAll();
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the first descendant of type T with
        /// the given Name, checking each child before descending into it; the parent itself is
        /// never matched.
        /// </summary>
        private static T FindChild<T>(DependencyObject parent, string childName) where T : FrameworkElement
        {
            if (parent == null) return null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var typedChild = child as T;
                if (typedChild != null && typedChild.Name == childName)
                {
                    return typedChild;
                }

                var foundChild = FindChild<T>(child, childName);
                if (foundChild != null)
                {
                    return foundChild;
                }
            }

            return null;
        }
    }
}
