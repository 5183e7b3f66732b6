/*
 * View model for a single expression inside a table, tracking its names, indexes, edit mode and
 * selection. Renaming through DisplayName updates the bound text at once and restarts a
 * DelayOperationEngine. When that engine fires Elapsed, the node raises NameChanged with itself,
 * so listeners hear about a rename from the engine rather than from the setter. UpdateNameSilently
 * changes the text without touching the engine, and removal is delegated to the owner's callback.
 */
using NormeRex.PlugIns;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Linq.Expressions;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal class ExpressionNodeViewModel : SourcedViewModelBase, IExpressionNode
    {
        /// <summary>
        /// One delay engine serves every rename of this node; its Elapsed handler is attached in
        /// the constructor and detached in DisposeExecute.
        /// </summary>
        private readonly DelayOperationEngine _itemNameUpdateDelay = new DelayOperationEngine(300);

        private string _displayName;
        private bool _isSelected;
        private bool _isInEditMode;
        private bool _isEditable;
        private int _expressionIndex;
        private int _expressionTableIndex;

        // ReSharper disable once TooManyDependencies
        public ExpressionNodeViewModel(
            IDependencyContainer container,
            string name,
            string displayName,
            int expressionTableIndex,
            int expressionIndex,
            bool isEditable,
            Action<IExpressionNode> removeAction)
            : base(container)
        {
            EditCommand = new RelayCommand(EditCommandExecute, false);
            RemoveCommand = new RelayCommand(RemoveCommandExecute, false);

            Name = name;
            // Writes the field rather than the setter, so building the node raises no
            // PropertyChanged and does not restart the engine, and no NameChanged follows.
            _displayName = displayName;
            ExpressionIndex = expressionIndex;
            ExpressionTableIndex = expressionTableIndex;
            IsEditable = isEditable;
            RemoveAction = removeAction;

            _itemNameUpdateDelay.Elapsed += RaiseNameUpdated;
        }

        private Action<IExpressionNode> RemoveAction { get; }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                // Assigning the current name does nothing: there is no notification and no
                // restart.
                if (_displayName == value)
                {
                    return;
                }

                UpdateNameSilently(value);

                // Restart is reached only after the text has changed, so each real rename passes
                // through the engine before NameChanged can be raised.
                _itemNameUpdateDelay.Restart(Accessors.ObjectHolder.ObjectSlot);
            }
        }

        public string Name { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(ref _isSelected, value); }
        }

        /// <summary>
        /// This follows IsEditable, unlike table nodes, which always report false.
        /// </summary>
        public bool IsNameEditable => IsEditable;

        public bool IsInEditMode
        {
            get { return _isInEditMode; }
            set { Set(ref _isInEditMode, value); }
        }

        public bool IsEditable
        {
            get { return _isEditable; }
            set { Set(ref _isEditable, value); }
        }

        public int ExpressionIndex
        {
            get { return _expressionIndex; }
            set { Set(ref _expressionIndex, value); }
        }

        public int ExpressionTableIndex
        {
            get { return _expressionTableIndex; }
            set { Set(ref _expressionTableIndex, value); }
        }

        public RelayCommand EditCommand { get; }
        public RelayCommand RemoveCommand { get; }

        public event Action<IExpressionNode> NameChanged;

        private void EditCommandExecute() => IsInEditMode = true;
        private void RemoveCommandExecute() => RemoveAction(this);

        private void RaiseNameUpdated(object obj)
        {
            NameChanged?.Invoke(this);
        }

        /// <summary>
        /// Shows a new name and notifies bindings, but it does not restart the engine, so no
        /// NameChanged follows from this call.
        /// </summary>
        public void UpdateNameSilently(string newName)
        {
            _displayName = newName;

            RaisePropertyChanged(() => DisplayName);
        }

        public override void SetIsReadOnly(bool isReadOnly)
        {
        }

        protected override void DisposeExecute()
        {
            // Detaching the handler means a later Elapsed no longer reaches this node.
            _itemNameUpdateDelay.Elapsed -= RaiseNameUpdated;
        }
    }
}
