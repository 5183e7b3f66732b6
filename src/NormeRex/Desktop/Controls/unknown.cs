/*
 * Backs an editor for an ordered list of table columns. It loads column data into observable
 * column models through a factory, lets commands add, remove and reorder them, and turns them back
 * into data with GetData. InitData must run first, because it sets the factory and the addable
 * column types for the given context. Each column is subscribed to this model, so its edits come
 * back through RaiseUpdated. RaiseUpdated re-validates the column into a per-column result map and
 * rebuilds one validation error from the first failing entry. The selection feeds the commands'
 * enabled checks and an extra duplicate entry in the addable types, which is rebuilt when the
 * selection or a column changes.
 */
namespace NormeRex.Desktop.Controls
{
    using System;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;
    using NormeRex.Common;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.PropertyGrid;
    using NormeRex.PlugIns.Validation;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    internal class ColumnCollectionModel : ViewModelBase, IDataObserver<IColumnModel>, IDataObserver, IColumnEditorContext
    {
        private readonly ObservableCollection<IColumnModel> _columns = new ();
        /// <summary>
        /// Holds the context-dependent types built in InitData, plus at most one duplicate entry
        /// appended at the end.
        /// </summary>
        private readonly ObservableCollection<ISelectableValue<ColumnType>> _columnTypeActions = new ();
        private ISelectableValue<ColumnType>? _selectedColumnTypeAction;
        private IColumnModel? _selectedColumn;
        private string? _validationError;

        public ColumnCollectionModel()
        {
            AddColumnCommand = new RelayCommand(AddColumnCommandExecute);
            RemoveColumnCommand = new RelayCommand(RemoveColumn, IsColumnSelected);
            MoveColumnTopCommand = new RelayCommand(MoveColumnTopCommandExecute, CanMoveColumnUp);
            MoveColumnUpCommand = new RelayCommand(MoveColumnUpCommandExecute, CanMoveColumnUp);
            MoveColumnDownCommand = new RelayCommand(MoveColumnDownCommandExecute, CanMoveColumnDown);
            MoveColumnBottomCommand = new RelayCommand(MoveColumnBottomCommandExecute, CanMoveColumnDown);
        }
       
        /// <summary>
        /// Keyed by column instance. A column gets its entry as soon as AddColumn reports it;
        /// RemoveColumn drops the entry, and InitData clears them all.
        /// </summary>
        private Dictionary<IColumnModel, ValidationResult> ColumnStateMap { get; } = new Dictionary<IColumnModel, ValidationResult>();

        /// <summary>
        /// Assigned only in InitData, so nothing can be added before that call.
        /// </summary>
        private ColumnModelFactory Factory { get; set; } = null!;

        public IEnumerable<IColumnModel> Columns => _columns;

        /// <summary>
        /// Is -1 for an empty list, which makes IsOutOfRange reject every index.
        /// </summary>
        private int LastIndex => _columns.Count - 1;

        public int SelectedColumnIndex
        {
            // Gives -1 when nothing is selected, since AddColumn never puts a null into the list.
            get => _columns.IndexOf(SelectedColumn!);
            set
            {
                // An out-of-range value clears the selection. For example, after the only column
                // is removed, the index passed in is Math.Min(0, -1) = -1, so the selection
                // becomes null.
                SelectedColumn = IsOutOfRange(value) ? null! : _columns[value];
                RaisePropertyChanged();
                RemoveColumnCommand.RaiseCanExecuteChanged();
            }
        }

        private ISelectableValue<ColumnType>? DuplicateColumnAction { get; set; }

        public IEnumerable<ISelectableValue<ColumnType>> ColumnTypeActions => _columnTypeActions;

        public ISelectableValue<ColumnType>? SelectedColumnTypeAction
        {
            get => _selectedColumnTypeAction;
            set
            {
                if (Equals(value, _selectedColumnTypeAction)) { return; }

                _selectedColumnTypeAction = value;
                RaisePropertyChanged();
            }
        }

        public IColumnModel? SelectedColumn
        {
            get => _selectedColumn;
            private set
            {
                if (_selectedColumn == value) return;
                _selectedColumn = value;
                RaisePropertyChanged();
                // Rebuilds the duplicate entry so its label names the newly selected column, or
                // removes it when nothing is selected.
                UpdateDuplicateColumnAction();
            }
        }

        public string? ValidationError
        {
            get => _validationError;
            private set
            {
                if (string.Equals(_validationError, value)) { return; }
                _validationError = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsValid));
            }
        }

        public bool IsValid => string.IsNullOrEmpty(ValidationError);

        public RelayCommand AddColumnCommand { get; }

        public RelayCommand RemoveColumnCommand { get; }

        public RelayCommand MoveColumnTopCommand { get; }

        public RelayCommand MoveColumnUpCommand { get; }

        public RelayCommand MoveColumnDownCommand { get; }

        public RelayCommand MoveColumnBottomCommand { get; }

        private void AddColumnCommandExecute()
        {
            // With no type chosen, the command does nothing.
            if (SelectedColumnTypeAction is null) { return; }
            AddColumn(SelectedColumnTypeAction.Value);
        }

        private void MoveColumnTopCommandExecute() => MoveColumn(SelectedColumnIndex, 0);

        private void MoveColumnUpCommandExecute() => MoveColumn(SelectedColumnIndex, SelectedColumnIndex - 1);

        private void MoveColumnDownCommandExecute() => MoveColumn(SelectedColumnIndex, SelectedColumnIndex + 1);

        private void MoveColumnBottomCommandExecute() => MoveColumn(SelectedColumnIndex, LastIndex);

        /// <summary>
        /// Setting the index afterwards keeps the moved column selected at its new place. For
        /// example, moving index 2 of A B C to 0 gives C A B, and index 0 is C again, so only the
        /// index change is raised.
        /// </summary>
        private void MoveColumn(int original, int target)
        {
            _columns.Move(original, target);
            SelectedColumnIndex = target;
        }

        /// <summary>
        /// The Top and Up commands share this check, and Down and Bottom share the one below, so a
        /// move never targets an index outside the list.
        /// </summary>
        private bool CanMoveColumnUp() => IsColumnSelected() && SelectedColumnIndex > 0;

        private bool CanMoveColumnDown() => IsColumnSelected() && SelectedColumnIndex < LastIndex;

        private bool IsColumnSelected() => !IsOutOfRange(SelectedColumnIndex);

        private bool IsOutOfRange(int index) => index < 0 || index > LastIndex;

        public void InitData(SampleTableColumnBase[]? columns, IProtocolContext context)
        {
            _columnTypeActions.Clear();
            _columnTypeActions.AddRange(GetAvailableColumnTypes(context));
            Factory = new ColumnModelFactory(context);
            // Clearing the selection before the list empties also drops the old duplicate entry.
            SelectedColumn = null;
            _columns.Clear();
            // The former columns' results go with them, so a reloaded editor reports only its own columns.
            ColumnStateMap.Clear();
            // With the map now empty this clears the error, so IsValid is true until loaded
            // columns report.
            RefreshValidationError();

            if (columns is null) { return; }
            foreach (var column in columns)
            {
                // Loaded columns are not selected, unlike columns added by type.
                AddColumn(column);
            }
        }

        /// <summary>
        /// Sample, Position and Matrix are always offered; Qualification and TransformContent are
        /// offered only when the context supports them.
        /// </summary>
        private IEnumerable<ISelectableValue<ColumnType>> GetAvailableColumnTypes(IProtocolContext context)
        {
            yield return new Selectable<ColumnType>(ColumnType.Sample);
            yield return new Selectable<ColumnType>(ColumnType.Position);

            yield return new Selectable<ColumnType>(ColumnType.Matrix);
            if (GetIsQualificationColumnAvailable(context))
            {
                yield return new Selectable<ColumnType>(ColumnType.Qualification);
            }

            if (GetIsTransformContentColumnAvailable(context))
            {
                yield return new Selectable<ColumnType>(ColumnType.TransformContent, "Transform Content");
            }
        }

        private void UpdateDuplicateColumnAction()
        {
            if (DuplicateColumnAction is not null)
            {
                // Removes by reference, so the newly built entry below is the only duplicate entry
                // left.
                _ = _columnTypeActions.Remove(DuplicateColumnAction);
            }

            if (SelectedColumn is null) return;

            // Built anew each time, so the label follows the current DisplayName, including after
            // a rename reported through RaiseUpdated.
            DuplicateColumnAction = new Selectable<ColumnType>(ColumnType.Duplicate, $"(Duplicate of {SelectedColumn.DisplayName})");

            _columnTypeActions.Add(DuplicateColumnAction);
        }

        private void AddColumn(SampleTableColumnBase column)
        {
            var newColumn = Factory.Create(column);
            // The factory yields null for unrecognised data types, and the overload below skips
            // null, so such columns are dropped.
            AddColumn(newColumn);
        }

        /// <summary>
        /// Output order follows the current list order, including any moves.
        /// </summary>
        public SampleTableColumnBase[] GetData() => Columns.Select(c => c.GetDataModel()).ToArray();

        private void AddColumn(ColumnType columnType)
        {
            var newColumn = columnType switch {
                ColumnType.Duplicate => SelectedColumn?.Clone(),
                _ => Factory.Create(columnType)
            };
            AddColumn(newColumn);
            // The new column sits at the end, so selecting LastIndex selects it.
            SelectedColumnIndex = LastIndex;
        }

        private void AddColumn(IColumnModel? column)
        {
            if (column is null) { return; }

            // Subscribing first lets later edits flow back through RaiseUpdated, and the call
            // below records the column's first validation result.
            column.Subscribe(this);
            _columns.Add(column);
            RaiseUpdated(column);
        }

        private void RemoveColumn()
        {
            if (!IsColumnSelected()) { return; }
            var index = SelectedColumnIndex;
            // The entry goes before the column does, so the rebuilt error no longer names the
            // removed column.
            _ = ColumnStateMap.Remove(SelectedColumn!);
            _columns.RemoveAt(SelectedColumnIndex);
            // Keeps the same position where possible. Removing index 1 of A B C selects C at index
            // 1, while removing index 2 selects index 1.
            SelectedColumnIndex = Math.Min(index, LastIndex);
            RefreshValidationError();
        }

        private bool GetIsQualificationColumnAvailable(IProtocolContext context)
        {
            // Qualification columns need at least one data matrix or one numeric matrix.
            return context.MatrixCollection.Any(x => x.Type == MatrixType.DataMatrix)
                || context.MatrixCollection.Any(x => x.FieldType == MatrixFieldType.Numeric);
        }

        private bool GetIsTransformContentColumnAvailable(IProtocolContext context) => new TransformContentEnumerator(context).EnumerateColumns().Any();

        /// <summary>
        /// Casts to a column model, so a model of any other type raises InvalidCastException.
        /// </summary>
        void IDataObserver.RaiseUpdated(IDataModel model) => RaiseUpdated((IColumnModel)model);

        public void RaiseUpdated(IColumnModel model)
        {
            if (model is null) { return; }
            // Overwrites the column's earlier result, so a fixed column stops counting as failing.
            ColumnStateMap[model] = model.Validate();
            RefreshValidationError();
            UpdateDuplicateColumnAction();
        }

        private void RefreshValidationError() => ValidationError = BuildValidationError();

        private string? BuildValidationError()
        {
            // Takes the first failing entry the dictionary yields, so only one column's message
            // shows at a time.
            var pair = ColumnStateMap.FirstOrDefault(m => !m.Value.IsSuccess);
            // The default pair has a null key, which means no entry failed.
            if (pair.Key is not null)
            { 
                return $"The {pair.Key.DisplayName} column has some invalid settings. {pair.Value.ErrorMessage}"; 
            }
            else
            {
                return null;
            }
        }

        public string GetSummary()
        {
            if (!Columns.Any()) return "(No columns specified)";
            else return string.Join(", ", Columns.Select(c => c.DisplayName));
        }
    }

    /// <summary>
    /// Shared base for column models. The display name combines the type name with an optional
    /// user-set name, and validation succeeds unless a subclass overrides it.
    /// </summary>
    internal abstract class ColumnModelBase<T> : ContextualModelBase<T>, IColumnModel where T : SampleTableColumnBase
    {
        private string? _name;

        protected ColumnModelBase(IProtocolContext context) : base(context) { }

        public abstract ColumnType ColumnType { get; }

        public virtual string DisplayName
        {
            get
            {
                if (!string.IsNullOrEmpty(Name))
                {
                    // For example, a Sample column named X shows "Sample (X)"; with an empty name
                    // it shows "Sample".
                    return $"{DefaultDisplayName} ({Name})";
                }
                else
                {
                    return DefaultDisplayName ?? "";
                }
            }
        }

        protected virtual string? DefaultDisplayName => $"{ColumnType}";

        public string? Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value)) { return; }
                _name = value;
                RaisePropertyChanged();
                // DisplayName is derived from Name, so its binding must be told too.
                RaisePropertyChanged(nameof(DisplayName));
            }
        }

        public override ValidationResult Validate() => ValidationResult.Success();

        public abstract IColumnModel Clone();

        /// <summary>
        /// Exposes the typed data model through the interface as the base column type.
        /// </summary>
        SampleTableColumnBase IColumnModel.GetDataModel() => GetDataModel();
    }

    internal class ColumnModelFactory
    {
        public ColumnModelFactory(IProtocolContext context)
        {
            Context = context;
        }

        private IProtocolContext Context { get; }

        /// <summary>
        /// Duplicate is not handled here and throws, so callers must resolve it by cloning. A
        /// Qualification column starts from a default definition.
        /// </summary>
        public IColumnModel Create(ColumnType columnType) => columnType switch
        {
            ColumnType.Sample => new SampleColumnModel(Context),
            ColumnType.Position => new PositionColumnModel(Context),
            ColumnType.Matrix => new MatrixColumnModel(Context),
            ColumnType.Qualification => new QualificationColumnModel(CreateDefaultQualificationColumn(), Context),
            ColumnType.TransformContent => new TransformContentColumnModel(Context),
            _ => throw new ArgumentOutOfRangeException(nameof(columnType), columnType, null),
        };

        /// <summary>
        /// Returns null rather than throwing for unrecognised data types.
        /// </summary>
        public IColumnModel Create(SampleTableColumnBase column) => column switch
        {
            SampleColumn model => new SampleColumnModel(model, Context),
            TransformContentColumn model => new TransformContentColumnModel(model, Context),
            PositionColumn model => new PositionColumnModel(model, Context),
            MatrixColumn model => new MatrixColumnModel(model, Context),
            QualificationColumn model => new QualificationColumnModel(model, Context),
            _ => null!,
        };

        private QualificationColumn CreateDefaultQualificationColumn()
        {
            var qualificationColumn = new QualificationColumn()
            {
                References = new QualificationColumnReference[] { new QualificationColumnReference() { Id = "a", MatrixId = Context?.MatrixCollection.FirstOrDefault()?.Id } },
                SampleReportLabel = new QualificationRule[] { new QualificationRule() { Condition = "a < 1", Label = "< 1" } }
            };
            return qualificationColumn;
        }
    }
}
