/*
 * Provides a clickable tree entry that runs a callback instead of holding data. ActionCommand
 * hands the node itself to the supplied Action, and ExpressionTableIndex tells that callback which
 * table the entry belongs to.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
	internal class ActionNodeViewModel : ViewModelBase, IActionNode
	{
		bool _isEditable;

		private int _expressionTableIndex;

		public ActionNodeViewModel(string actionName, int expressionTableIndex, Action<IActionNode> action)
		{
			DisplayName = actionName;
			ExpressionTableIndex = expressionTableIndex;
			Action = action;
			ActionCommand = new RelayCommand(ActionCommandExecute, false);
		}

		private Action<IActionNode> Action { get; }

		public string DisplayName { get; set; }

		public string Name { get; }

		public bool IsNameEditable => false;

		public bool IsEditable
		{
			get => _isEditable;
			set => Set(ref _isEditable, value);
		}

		/// <summary>
		/// The getter always returns false and the setter only raises the change notification, so
		/// any bound selection is read back as false and action nodes never stay selected.
		/// </summary>
		public bool IsSelected
		{
			get => false;
			set => RaisePropertyChanged(nameof(IsSelected));
		}

		public int ExpressionTableIndex
		{
			get => _expressionTableIndex;
			set => Set(ref _expressionTableIndex, value);
		}

		public RelayCommand ActionCommand { get; }

		private void ActionCommandExecute() => Action(this);
	}
}
