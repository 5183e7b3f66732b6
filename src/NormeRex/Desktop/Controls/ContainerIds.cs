/*
 * Shows a list of container entries and lets the user include or exclude each one and edit its
 * value. Setting the Containers property hands the collection to a private view model, which wraps
 * each ContainerProperties in an item view model and rebuilds that list whenever the collection
 * reports a change. When a user edits a row, the item writes the change to its model and then
 * calls back into the editor view model through a nested handler. The handler copies inclusion
 * changes to the other selected rows, recomputes the three-state IncludeAll value and calls
 * RaiseDataChanged on the bound collection. The template's ContainersList part receives the view
 * model as its DataContext, and its selection feeds SelectedContainers.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CastHelpers;
using NormeRex.Desktop.Controls;
using AssemblyInfoAttribute = CastHelpers.AssemblyInfoAttribute;
[assembly: AssemblyInfo("{ 'portal': 'NormeRex', 'title': 'NormeRex.Desktop.Controls.ContainerIds', 'id': '9d61c11e-cd74-4921-a859-aba853adfaa9', 'appVersion': '1.0.0', 'source': 'Desktop', 'version': '10.4.140-0' }")]
namespace NormeRex.Desktop.Controls
{
    /// <summary>
    /// A container for storing basic data information about containers; who they are, what
    /// their default value is, and their selection back from the user.
    /// </summary>
    public class ContainerProperties
    {
        /// <summary>
        /// The unique ID name of the container.
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// Should the container be included?
        /// </summary>
        public bool IsIncluded { get; set; }

        /// <summary>
        /// The default value of the container.
        /// </summary>
        public string? DefaultValue { get; set; }

        /// <summary>
        /// The value given to the container by the user.
        /// </summary>
        public string? Value { get; set; }
    }

    /// <summary>
    /// An editor for container IDs.  Gives a tabular layout over the containers, and allows
    /// for editing them.
    /// </summary>
    public class ContainerIdsEditor : Control
    {
        /// <summary>
        /// Identifies the <see cref="Containers"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContainersProperty =
            DependencyProperty.Register(
                nameof(Containers),
                typeof(IContainerCollection),
                typeof(ContainerIdsEditor),
                new PropertyMetadata(propertyChangedCallback: OnContainersChanged));

        /// <summary>
        /// Forwards a newly assigned collection to the view model, which rebuilds its rows and
        /// subscribes to the collection's CollectionChanged. Setting Containers to null fails the
        /// type test and returns, so the view model keeps the previous collection, its rows and its
        /// subscription.
        /// </summary>
        private static void OnContainersChanged(
            DependencyObject? d,
            DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ContainerIdsEditor editor))
                return;

            if (!(e.NewValue is IContainerCollection collection))
                return;

            editor.Context.BindCollection(collection);
        }

        /// <summary>
        /// Identifies the <see cref="IsReadOnly"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(
                nameof(IsReadOnly),
                typeof(bool),
                typeof(ContainerIdsEditor),
                new PropertyMetadata(
                    propertyChangedCallback: OnIsReadOnlyChanged,
                    defaultValue: false));

        /// <summary>
        /// The cast of NewValue to bool holds because the property is registered as bool with a
        /// default of false.
        /// </summary>
        private static void OnIsReadOnlyChanged(
            DependencyObject? d,
            DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ContainerIdsEditor editor))
                return;

            editor.Context.IsReadOnly = (bool)e.NewValue;
        }

        /// <summary>
        /// Identifies the <see cref="ContainerNameHeader"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContainerNameHeaderProperty =
            DependencyProperty.Register(
                nameof(ContainerNameHeader),
                typeof(string),
                typeof(ContainerIdsEditor),
                new PropertyMetadata(
                    propertyChangedCallback: null,
                    defaultValue: null));

        /// <summary>
        /// Identifies the <see cref="ContainerValueHeader"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContainerValueHeaderProperty =
            DependencyProperty.Register(
                nameof(ContainerValueHeader),
                typeof(string),
                typeof(ContainerIdsEditor),
                new PropertyMetadata(
                    propertyChangedCallback: null,
                    defaultValue: null));

        /// <summary>
        /// One view model per control, created with it and never replaced. Template bindings reach
        /// it only through the DataContext assigned in UpdateTemplateChildren.
        /// </summary>
        private ContainerEditorViewModel Context { get; } =
            new ContainerEditorViewModel();

        /// <summary>
        /// Gets or sets a value indicating the collection of containers which are to
        /// be edited by the user.
        /// </summary>
        public IContainerCollection? Containers
        {
            get => (IContainerCollection?)GetValue(ContainersProperty);
            set => SetValue(ContainersProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the containers are read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        /// <summary>
        /// Gets or sets the header text of the name column.
        /// </summary>
        public string? ContainerNameHeader
        {
            get => (string?)GetValue(ContainerNameHeaderProperty);
            set => SetValue(ContainerNameHeaderProperty, value);
        }

        /// <summary>
        /// Gets or sets the header text of the value column.
        /// </summary>
        public string? ContainerValueHeader
        {
            get => (string?)GetValue(ContainerValueHeaderProperty);
            set => SetValue(ContainerValueHeaderProperty, value);
        }

        /// <summary>
        /// Overriding the default style key makes WPF look up a style keyed by this type. That
        /// style supplies the template and its part named ContainersList.
        /// </summary>
        static ContainerIdsEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ContainerIdsEditor),
                new FrameworkPropertyMetadata(typeof(ContainerIdsEditor)));
        }

        /// <inheritdoc/>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Template parts can only be fetched after the template is applied, and a control can
            // have its template applied more than once.
            UpdateTemplateChildren();
        }

        private ListView? ContainersList { get; set; }

        /// <summary>
        /// The handler is removed from the previous list before the part is fetched again, so a
        /// re-applied template does not leave an old list feeding selection. If the template has no
        /// ListView named ContainersList, the method returns early, and the view model gets no
        /// DataContext link and no selection updates.
        /// </summary>
        private void UpdateTemplateChildren()
        {
            if (ContainersList != null)
                ContainersList.SelectionChanged -= OnContainersSelectionChanged;

            ContainersList = GetTemplateChild("ContainersList") as ListView;

            if (ContainersList == null)
                return;

            // The template binds to the view model through DataContext. It is set on the template
            // root, the list, so this control keeps its inherited context and a parent's bindings
            // on this control resolve against the parent's data.
            ContainersList.DataContext = Context;
            ContainersList.SelectionChanged += OnContainersSelectionChanged;
        }

        private void OnContainersSelectionChanged(
            object sender, SelectionChangedEventArgs e)
        {
            // Takes a snapshot list of the selected rows, which SetIsIncludedWithSelected uses to
            // apply one inclusion change to all of them. OfType drops any selected item that is
            // not a ContainerItemViewModel.
            Context.SelectedContainers = ContainersList
                .SelectedItems
                .OfType<ContainerItemViewModel>()
                .ToList();
        }
    }
}

namespace CastHelpers
{
    /// <summary>
    /// Wraps one ContainerProperties for display. Reads go straight to the model, while the binding
    /// setters update the model and then report the edit to the editor through
    /// IContainerValueSetter.
    /// </summary>
    internal class ContainerItemViewModel : ObservableObject
    {
        private readonly ContainerProperties _model;
        private readonly IContainerValueSetter _collection;

        public ContainerItemViewModel(
            ContainerProperties model,
            IContainerValueSetter collection)
        {
            _model = model ?? throw new ArgumentNullException(nameof(model));
            _collection = collection ?? throw new ArgumentNullException(nameof(collection));
        }

        private ContainerProperties Model => _model;
        private IContainerValueSetter Collection => _collection;

        /// <summary>
        /// Used by ResetToDefault. With DefaultValue null and Name "Tank1", a reset sets Value to
        /// "Tank1".
        /// </summary>
        private string? DefaultValue
            => Model.DefaultValue ?? Model.Name;
        public string? Name => Model.Name;
        /// <summary>
        /// The row is updated before SetFlag runs, so the editor sees the new value when it copies
        /// it to the selection and recomputes IncludeAll.
        /// </summary>
        public bool IsIncluded
        {
            get => Model.IsIncluded;
            set
            {
                SetIsIncluded(value);
                Collection.SetFlag(this, value);
            }
        }
        public string? Value
        {
            get => Model.Value;
            set
            {
                SetValue(value);
                Collection.SetText(this, value);
            }
        }

        /// <summary>
        /// These change only the model and raise PropertyChanged, without calling back into the
        /// editor. Bulk operations use them so that setting many rows does not run the per-row
        /// handler once for every row.
        /// </summary>
        public void SetIsIncluded(bool value)
        {
            Model.IsIncluded = value;
            RaisePropertyChanged(nameof(IsIncluded));
        }
        public void SetValue(string? value)
        {
            Model.Value = value;
            RaisePropertyChanged(nameof(Value));
        }

        public void ResetToDefault()
        {
            SetValue(DefaultValue);
        }
    }

    /// <summary>
    /// Owns the rows shown by the control and coordinates inclusion across them. It raises the
    /// bound collection's RaiseDataChanged after each user-driven change.
    /// </summary>
    internal class ContainerEditorViewModel : ObservableObject
    {
        private readonly IContainerValueSetter _generalCollection;
        private IContainerCollection? _collection;
        private IReadOnlyList<ContainerItemViewModel>? _selectedContainers;
        /// <summary>
        /// Null when the rows disagree or when there are no rows. Otherwise it holds the value
        /// every row shares.
        /// </summary>
        private bool? _includeAll;
        private bool _isReadOnly;
        private readonly RelayCommand _pasteCommand;
        private readonly RelayCommand _resetCommand;
        private readonly ObservableCollection<ContainerItemViewModel> _categories =
            new ObservableCollection<ContainerItemViewModel>();

        public ContainerEditorViewModel()
        {
            // The nested handler can reach the private OnContainerIncludeChanged and
            // RaiseDataChanged, so items call back into this view model through it.
            _generalCollection = new SelfChangeHandler(this);
            _pasteCommand = new RelayCommand(OnPaste);
            _resetCommand = new RelayCommand(OnReset);
        }

        private IContainerValueSetter Self => _generalCollection;
        private IContainerCollection? Collection
        {
            get => _collection;
            set => _collection = value;
        }

        public IEnumerable<ContainerItemViewModel> Containers
            => _categories;

        /// <summary>
        /// Assigned by the control whenever the list selection changes. It stays null until the
        /// first selection, and until then an inclusion change affects only the clicked row.
        /// </summary>
        public IReadOnlyList<ContainerItemViewModel>? SelectedContainers
        {
            get => _selectedContainers;
            set
            {
                _selectedContainers = value;
            }
        }

        /// <summary>
        /// Set from a three-state check box. If the current state is mixed or the new value is
        /// true, every row becomes included; otherwise every row is excluded. Example: with rows
        /// [true, false], IncludeAll is null, so any click includes both rows and IncludeAll
        /// becomes true.
        /// </summary>
        public bool? IncludeAll
        {
            get => _includeAll;
            set
            {
                bool newValue;

                if (_includeAll == null || value == true)
                    newValue = true;
                else
                    newValue = false;

                SetIncludeAll(newValue);
                SetIsIncludedAll(newValue);
            }
        }

        /// <summary>
        /// The notification is raised after each rebuild, because the row list changes without this
        /// property being set.
        /// </summary>
        public bool CanModifyInclusion => _categories.Any();

        public bool IsReadOnly
        {
            get => _isReadOnly;
            set
            {
                if (_isReadOnly == value)
                    return;

                _isReadOnly = value;
                RaisePropertyChanged(nameof(IsReadOnly));
            }
        }

        public RelayCommand PasteCommand => _pasteCommand;
        public RelayCommand ResetCommand => _resetCommand;

        /// <summary>
        /// The old collection is unsubscribed first so that its events stop rebuilding the rows.
        /// The rows are built before the new handler is attached. Binding the same collection again
        /// leaves exactly one subscription.
        /// </summary>
        public void BindCollection(IContainerCollection value)
        {
            if (Collection != null)
                Collection.CollectionChanged -= OnContainersChanged;

            Collection = value;

            UpdateCategories();

            Collection.CollectionChanged += OnContainersChanged;
        }

        private void OnContainersChanged()
        {
            UpdateCategories();
        }

        /// <summary>
        /// Needs Collection to be non-null. That holds because it runs only from BindCollection
        /// after assignment, or from that collection's own event. Every row is replaced by a new
        /// wrapper, and IncludeAll is recomputed from the new rows.
        /// </summary>
        private void UpdateCategories()
        {
            _categories.Clear();

            foreach (var item in Collection!.Containers)
            {
                _categories.Add(new ContainerItemViewModel(item, Self));
            }

            RaisePropertyChanged(nameof(CanModifyInclusion));
            UpdateIncludeAll();
        }

        /// <summary>
        /// Applies clipboard lines to rows in order. Splitting on both CR and LF with
        /// RemoveEmptyEntries handles CRLF endings and blank lines, so "A\r\n\r\nB" gives ["A",
        /// "B"]. Zip stops at the shorter sequence: with three rows and two lines, the third row
        /// keeps its value, and extra lines are ignored.
        /// </summary>
        private void OnPaste()
        {
            var contents = Clipboard.GetText();
            if (string.IsNullOrEmpty(contents))
                return;

            var lines = contents.Split(
                new char[] { '\n', '\r' },
                StringSplitOptions.RemoveEmptyEntries);

            foreach (var (category, value) in _categories.Zip(lines, (category, value) => (category, value)))
            {
                // SetValue skips the per-row callback, so a single data-changed notification
                // follows the whole paste.
                category.SetValue(value);
            }

            Collection?.RaiseDataChanged();
        }

        /// <summary>
        /// Sets each row back to its default value, or to its name when it has no default, and then
        /// raises one data-changed notification.
        /// </summary>
        private void OnReset()
        {
            foreach (var category in Containers)
            {
                category.ResetToDefault();
            }

            Collection?.RaiseDataChanged();
        }

        /// <summary>
        /// Updates every row without per-row callbacks, so the selection is not consulted. The
        /// caller has already set IncludeAll, so it is not recomputed here.
        /// </summary>
        private void SetIsIncludedAll(bool value)
        {
            foreach (var category in Containers)
            {
                category.SetIsIncluded(value);
            }

            Collection?.RaiseDataChanged();
        }

        /// <summary>
        /// Reached through SelfChangeHandler.SetFlag after the clicked row already holds the new
        /// value.
        /// </summary>
        private void OnContainerIncludeChanged(
            ContainerItemViewModel container, bool value)
        {
            SetIsIncludedWithSelected(container, value);
            UpdateIncludeAll();
            Collection?.RaiseDataChanged();
        }

        private void SetIsIncludedWithSelected(
            ContainerItemViewModel category,
            bool value)
        {
            // If no selection is recorded or the clicked row is outside it, only that row changes.
            // Otherwise each selected row, the clicked one included, gets the same value.
            if (SelectedContainers?.Contains(category) != true)
                return;

            foreach (var item in SelectedContainers)
            {
                item.SetIsIncluded(value);
            }
        }

        private void UpdateIncludeAll()
        {
            SetIncludeAll(GetIsIncludedFromContainers());
        }

        private void SetIncludeAll(bool? value)
        {
            Set(nameof(IncludeAll), ref _includeAll, value);
        }

        /// <summary>
        /// Returns the value shared by all rows, or null. For example, [true, true] gives true,
        /// [true, false, true] returns null at the second row, and an empty list gives null.
        /// </summary>
        private bool? GetIsIncludedFromContainers()
        {
            bool? result = null;

            foreach (var container in Containers.Select(c => c.IsIncluded))
            {
                if (result == null)
                    result = container;

                if (result != container)
                    return null;
            }

            return result;
        }

        private void RaiseDataChanged()
        {
            Collection?.RaiseDataChanged();
        }

        private class SelfChangeHandler : IContainerValueSetter
        {
            private readonly ContainerEditorViewModel _context;

            public SelfChangeHandler(ContainerEditorViewModel context)
            {
                _context = context ?? throw new ArgumentNullException(nameof(context));
            }

            private ContainerEditorViewModel Context => _context;

            public void SetFlag(ContainerItemViewModel category, bool value)
            {
                Context.OnContainerIncludeChanged(category, value);
            }

            /// <summary>
            /// Text edits need no work across rows because the value is already on the model; only
            /// the data-changed notification is raised.
            /// </summary>
            public void SetText(ContainerItemViewModel category, string? value)
            {
                Context.RaiseDataChanged();
            }
        }
    }
}
