/*
 * View model for one expression-table node in a tree. It holds the table's names, its table index,
 * selection and expansion state, and a Children collection for child nodes. Bindable properties go
 * through MvvmLight's Set, which raises PropertyChanged only when the value actually changes.
 * Removal is not done here: RemoveCommand hands the node to the removeAction callback supplied by
 * the owner.
 */
using NormeRex.MatrixTransform.EditorControl.Helpers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.ObjectModel;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal class ExpressionCollectionNodeViewModel : ViewModelBase, IExpressionCollectionNode
    {
        private string _displayName;
        private bool _isSelected;
        private bool _isEditable;
        private int _expressionTableIndex;
        private bool _isExpanded = true;

        // ReSharper disable once TooManyDependencies
        public ExpressionCollectionNodeViewModel(
            string name,
            string displayName,
            int expressionTableIndex,
            bool isEditable,
            Action<IExpressionCollectionNode> removeAction)
        {
            Children = new ObservableCollection<ITreeNode>();
            // The false argument is MvvmLight's keepTargetAlive flag, so the command holds only a
            // weak reference to this node's execute method.
            RemoveCommand = new RelayCommand(RemoveCommandExecute, false);

            Name = name;
            DisplayName = displayName;
            ExpressionTableIndex = expressionTableIndex;
            IsEditable = isEditable;
            RemoveAction = removeAction;
        }

        private Action<IExpressionCollectionNode> RemoveAction { get; }

        public string DisplayName
        {
            get { return _displayName; }
            // The setter is private, so after construction SetDisplayName is the only way for
            // outside code to change the shown name.
            private set { Set(ref _displayName, value); }
        }

        public string Name { get; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(ref _isSelected, value); }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { Set(ref _isExpanded, value); }
        }

        public ObservableCollection<ITreeNode> Children { get; }

        /// <summary>
        /// A table node always reports false here, whatever IsEditable says.
        /// </summary>
        public bool IsNameEditable => false;

        public bool IsEditable
        {
            get { return _isEditable; }
            set { Set(ref _isEditable, value); }
        }

        public int ExpressionTableIndex
        {
            get { return _expressionTableIndex; }
            set { Set(ref _expressionTableIndex, value); }
        }

        public RelayCommand RemoveCommand { get; }

        public void SetDisplayName(string value)
        {
            DisplayName = value;
        }

        /// <summary>
        /// Passes this node to the owner's callback, so removeAction must be non-null by the time
        /// the command runs.
        /// </summary>
        private void RemoveCommandExecute() => RemoveAction(this);
    }
}
