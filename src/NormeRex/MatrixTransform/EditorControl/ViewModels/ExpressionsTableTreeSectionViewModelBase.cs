/*
 * Keeps a two-level tree of expression tables in step with a data hub and sends user edits back
 * through abstract hooks that subclasses implement. Items holds one node per table, and each table
 * node holds its expression nodes followed by an add-expression action node; a single add-table
 * action node closes the list. Table and expression indexes therefore match positions in
 * ExpressionNodeCollections and in each Children list. Commands and action-node callbacks call the
 * abstract Add, Remove and Move methods, and the protected Hub handlers then rebuild or patch the
 * tree and reselect a node. Each selection pushes its indexes to the resolved configuration view
 * model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Threading;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.EditorControl.Extensions;
using NormeRex.Common;
using NormeRex.MatrixTransform.EditorControl.Helpers;
using NormeRex.MatrixTransform.EditorControl.Models;
using NormeRex.PlugIns;
using CollectionExtensions = NormeRex.Common.CollectionExtensions;
using GalaSoft.MvvmLight;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
	internal abstract partial class ExpressionsTableTreeSectionViewModelBase<TConfiguration> : SectionViewModelBase, IHasConfiguration
		where TConfiguration : ExpressionsTableConfigurationViewModelBase
	{
		#region Fields
		/// <summary>
		/// Top level of the tree, whose order defines the table indexes. The add-table action node
		/// is kept last.
		/// </summary>
		private readonly ObservableCollection<ITreeNode> _items = new ObservableCollection<ITreeNode>();
		private ITreeNode _selectedTreeItem;
		private bool _isReadOnly;
		#endregion

		#region Properties
		protected abstract NormeRex.Desktop.Security.Operation SecurityEditOperation { get; }

		protected abstract string ExpressionNodeName { get; }

		/// <summary>
		/// Serves as the Name of every table node, which the selection setter copies into the
		/// configuration's NodeName.
		/// </summary>
		private string ExpressionTableNodeName => "Table";

		/// <summary>
		/// Menu entries offered for adding. AddElement compares ElementToAdd against these same two
		/// names.
		/// </summary>
		public List<string> AddElements { get; set; } = new List<string>();

		protected abstract string AddActionTableNodeName { get; }

		protected abstract string AddActionExpressionNodeName { get; }

		protected abstract string AddTableMenuItemName { get; }

		protected abstract string AddExpressionMenuItemName { get; }

		private ExpressionsTableConfigurationViewModelBase ExpressionsTableConfigurationViewModelBase { get; }

		public ConfigurationViewModelBase Configuration => ExpressionsTableConfigurationViewModelBase;

		/// <summary>
		/// Builds a new array on each access by filtering Items, so position i holds table i as
		/// long as the tables stay in hub order ahead of the action node.
		/// </summary>
		protected IReadOnlyList<IExpressionCollectionNode> ExpressionNodeCollections => _items.OfType<IExpressionCollectionNode>().ToArray();

		public IReadOnlyList<ITreeNode> Items => _items;

		public ITreeNode SelectedTreeItem
		{
			get => _selectedTreeItem;
			set
			{
				// Setting the same node again skips all side effects.
				if (ReferenceEquals(_selectedTreeItem, value))
				{
					return;
				}

				_selectedTreeItem = value;
				// A null selection leaves the configuration's node name and title unchanged.
				if (_selectedTreeItem != null)
				{
					ExpressionsTableConfigurationViewModelBase.NodeName = _selectedTreeItem.Name;
					Configuration.SpecifiedTitle = _selectedTreeItem.DisplayName;
				}

				OnSelectedTreeItemChanged();
				RaisePropertyChanged(() => SelectedTreeItem);

				// These three commands depend on the selection, so their CanExecute must be
				// queried again after every change.
				RemoveElementCommand.RaiseCanExecuteChanged();
				MoveTableItemUpCommand.RaiseCanExecuteChanged();
				MoveTableItemDownCommand.RaiseCanExecuteChanged();
			}
		}

		public string ElementToAdd { get; set; }

		public bool IsReadOnly
		{
			get => _isReadOnly;
			private set
			{
				if (_isReadOnly == value)
					return;

				_isReadOnly = value;
				RaisePropertyChanged(() => IsReadOnly);
			}
		}

		/// <summary>
		/// Combines the subclass's permission with the read-only flag. Nodes take this value when
		/// they are created and again when SetIsReadOnly walks the tree.
		/// </summary>
		public bool IsNodesEditable => CanEditTables && !_isReadOnly;

		public RelayCommand AddElementCommand { get; }

		public RelayCommand RemoveElementCommand { get; }

		public RelayCommand MoveTableItemUpCommand { get; }

		public RelayCommand MoveTableItemDownCommand { get; }

		public abstract bool CanEditTables { get; }
		#endregion

		protected ExpressionsTableTreeSectionViewModelBase(IDependencyContainer container)
			: base(container)
		{
			AddElementCommand = new RelayCommand(AddElementExecute, CanAddElement);
			RemoveElementCommand = new RelayCommand(RemoveElementExecute, CanRemoveElement);
			MoveTableItemUpCommand = new RelayCommand(MoveTableItemUpExecute, CanMoveExpressionNodeUp);
			MoveTableItemDownCommand = new RelayCommand(MoveTableItemDownExecute, CanMoveExpressionNodeDown);

			// The configuration is resolved once and then receives the selection's indexes and
			// titles for the lifetime of this section.
			ExpressionsTableConfigurationViewModelBase = container.Resolve<TConfiguration>();
		}

		
		protected void AddElementExecute()
		{
			AddElement();
		}

		#region Command Actions
		/// <summary>
		/// A table node removes its whole table, while an expression node removes only that
		/// expression; action nodes match neither branch and do nothing.
		/// </summary>
		private void RemoveElementExecute()
		{
			var expressionTableNode = SelectedTreeItem.GetExpressionCollectionNode();
			if (expressionTableNode != null)
			{
				RemoveExpressionTable(expressionTableNode.ExpressionTableIndex);
			}
			
			var expressionNode = SelectedTreeItem.GetExpressionNode();
			if (expressionNode != null)
			{
				RemoveExpression(expressionNode.ExpressionTableIndex, expressionNode.ExpressionIndex);
			}
		}

		private void MoveTableItemUpExecute() => MoveExpression(ListItemMoveDirection.Up);

		private void MoveTableItemDownExecute() => MoveExpression(ListItemMoveDirection.Down);

		protected abstract void AddExpressionTable();

		protected abstract void AddExpression(int expressionTableIndex);

		protected abstract void RemoveExpressionTable(int expressionTableIndex);

		protected abstract void RemoveExpression(int expressionTableIndex, int expressionIndex);

		protected abstract void MoveExpression(int expressionTableIndex, int expressionIndex,
			ListItemMoveDirection direction);
		#endregion

		#region Can Actions

		private bool CanRemoveElement()
		{
			ITreeNode treeItem = SelectedTreeItem;
			if (treeItem is null)
			{
				return false;
			}
			if (treeItem.GetExpressionCollectionNode() != null)
			{
				return true;
			}
			var expressionNode = treeItem.GetExpressionNode();
			if (expressionNode == null)
			{
				return false;
			}

			// Children includes the trailing add node, so more than 2 means at least two
			// expressions. For example, 2 expressions give 3 children and allow removal, while a
			// single expression gives 2 and does not.
			return ExpressionNodeCollections[expressionNode.ExpressionTableIndex].Children.Count > 2;
		}

		private bool CanMoveExpressionNodeUp()
		{
			var expressionNode = SelectedTreeItem.GetExpressionNode();
			if (expressionNode == null)
			{
				return false;
			}

			// The first expression, at index 0, cannot move up.
			return expressionNode.ExpressionIndex > 0;
		}
		private bool CanMoveExpressionNodeDown()
		{
			var expressionNode = SelectedTreeItem.GetExpressionNode();
			if (expressionNode == null)
			{
				return false;
			}

			// The add node sits at Count - 1, so the last expression is at Count - 2 and cannot
			// move down. With 3 expressions Count is 4, and only indexes 0 and 1 qualify.
			return expressionNode.ExpressionIndex < ExpressionNodeCollections[expressionNode.ExpressionTableIndex].Children.Count - 2;
		}

		private void AddElement()
		{
			// ElementToAdd holds the chosen menu text; any text other than the two menu names is
			// ignored.
			if (String.IsNullOrEmpty(ElementToAdd))
				return;

			if (ElementToAdd == AddTableMenuItemName)
			{
				AddExpressionTable();
			}
			else if (ElementToAdd == AddExpressionMenuItemName)
			{
				// Without a selection the first item is used. A selected table, or an expression
				// in it, adds to that table; any other node, such as the add-table node, falls
				// back to adding a new table.
				var selection = SelectedTreeItem ?? Items.FirstOrDefault();
				var expressionCollectionNode = selection.GetExpressionCollectionNode();
				if (expressionCollectionNode != null)
				{
					AddExpression(expressionCollectionNode.ExpressionTableIndex);
				}
				else if (selection.GetExpressionNode() is IExpressionNode expressionNode)
				{
					AddExpression(expressionNode.ExpressionTableIndex);
				}
				else
				{
					AddExpressionTable();
				}
			}
		}
		#endregion

		#region Common Triggers
		private void MoveExpression(ListItemMoveDirection direction)
		{
			var expressionNode = SelectedTreeItem.GetExpressionNode();
			if (expressionNode == null)
				return;

			MoveExpression(expressionNode.ExpressionTableIndex, expressionNode.ExpressionIndex, direction);
		}

		private void OnSelectedTreeItemChanged()
		{
			var treeItem = SelectedTreeItem;
			var expressionCollectionNode = treeItem.GetExpressionCollectionNode();
			if (expressionCollectionNode != null)
			{
				// An expression index of -1 means the table itself is selected; -1 for both
				// indexes means neither a table nor an expression is selected.
				ExpressionsTableConfigurationViewModelBase.SetIndexes(expressionCollectionNode.ExpressionTableIndex, -1);
				return;
			}
			var expressionNode = treeItem.GetExpressionNode();
			if (expressionNode != null)
			{
				ExpressionsTableConfigurationViewModelBase.SetIndexes(expressionNode.ExpressionTableIndex, expressionNode.ExpressionIndex);
				return;
			}
			ExpressionsTableConfigurationViewModelBase.SetIndexes(-1, -1);
		}

		public override void InitializeUncommonSettings()
		{
			// Unsubscribing first keeps repeated initialisation from attaching the handlers twice.
			// When the XML is invalid, the section stays hidden and no handlers are attached.
			UnregisterEvents();
			IsHidden = !Hub.IsXmlValid;
			if (IsHidden)
			{
				return;
			}

			AddElements.Add(AddTableMenuItemName);
			AddElements.Add(AddExpressionMenuItemName);
			RegisterEvents();
			InitTablesFromDataHub();
			// Marks the first item as selected, which is the first table or, when there are no
			// tables, the add-table node.
			SelectFirst();
		}

		private void SelectFirst()
		{
			var selectedTreeItem = Items.FirstOrDefault();
			if (selectedTreeItem != null)
			{
				selectedTreeItem.IsSelected = true;
			}
		}

		protected virtual void RegisterEvents()
		{
			Hub.ConfigXmlReloaded += HubOnConfigReloaded;
			Hub.ConfigXmlChanged += HubOnConfigXmlChanged;
		}

		protected virtual void UnregisterEvents()
		{
			Hub.ConfigXmlReloaded -= HubOnConfigReloaded;
			Hub.ConfigXmlChanged -= HubOnConfigXmlChanged;
		}

		protected void InitTablesFromDataHub()
		{
			// Selection is cleared before the nodes are discarded, so SelectedTreeItem never
			// points at a node that is no longer in Items.
			SelectedTreeItem = null;
			ClearItems();

			var hubExpressionTables = GetExpressionTables();
			if (hubExpressionTables == null)
			{
				// With no tables from the hub, the tree holds only the add-table node.
				AddItem(GetAddActionTableNode());
				return;
			}

			for (var i = 0; i < hubExpressionTables.Count; i++)
			{
				// Table i gets index i and its expressions get 0 to n-1, followed by its
				// add-expression node, so its Children count is n + 1.
				var expressionCollectionNodeTable = CreateExpressionNodeTable(hubExpressionTables[i].Id, i);
				PopulateTableItems(hubExpressionTables[i], expressionCollectionNodeTable);
				expressionCollectionNodeTable.Children.Add(GetAddActionExpressionNode(i));
				AddItem(expressionCollectionNodeTable);
			}

			AddItem(GetAddActionTableNode());
		}

		private void PopulateTableItems(IExpressionTable expressionTable,
			IExpressionCollectionNode expressionCollectionNodeTable)
		{
			for (var i = 0; i < expressionTable.Expressions.Count; i++)
			{
				var expressionNode = CreateExpressionNode(expressionTable.Expressions[i].Description,
					expressionCollectionNodeTable.ExpressionTableIndex, i);
				expressionCollectionNodeTable.Children.Add(expressionNode);
			}
		}

		protected abstract IReadOnlyList<IExpressionTable> GetExpressionTables();

		protected IExpressionCollectionNode CreateExpressionNodeTable(string displayName, int tableIndex) =>
			new ExpressionCollectionNodeViewModel(ExpressionTableNodeName, displayName, tableIndex, IsNodesEditable,
				node => RemoveExpressionTable(node.ExpressionTableIndex));

		protected IExpressionNode CreateExpressionNode(string displayName, int tableIndex, int expressionIndex)
		{
			var expressionNode = new ExpressionNodeViewModel(Container, ExpressionNodeName, displayName, tableIndex, expressionIndex, IsNodesEditable, node =>
			{
				// Counts only expression nodes, not the action node. Deleting the only expression
				// removes the whole table instead of leaving it empty.
				var expressionCount = ExpressionNodeCollections[node.ExpressionTableIndex].Children.OfType<IExpressionNode>().Count();
				if (expressionCount > 1)
				{
					RemoveExpression(node.ExpressionTableIndex, node.ExpressionIndex);
				}
				else
				{
					RemoveExpressionTable(node.ExpressionTableIndex);
				}
			});
			// Edits to the node's name are passed on to the hub through
			// OnTableItemDescriptionChanged.
			expressionNode.NameChanged += OnTableItemDescriptionChanged;
			return expressionNode;

		}

		/// <summary>
		/// Index -1 marks the add-table node, which AddActionNodeAction uses to tell a table
		/// addition from an expression addition.
		/// </summary>
		private IActionNode GetAddActionTableNode() => new ActionNodeViewModel(AddActionTableNodeName, -1, AddActionNodeAction){IsEditable = IsNodesEditable};

		private IActionNode GetAddActionExpressionNode(int expressionTableIndex) => new ActionNodeViewModel(AddActionExpressionNodeName, expressionTableIndex, AddActionNodeAction){IsEditable = IsNodesEditable};

		protected void AddActionNodeAction(IActionNode actionNode)
		{
			if (actionNode.ExpressionTableIndex == -1)
			{
				AddExpressionTable();
			}
			else
			{
				AddExpression(actionNode.ExpressionTableIndex);
			}
		}

		public override void SetIsReadOnly(bool isReadOnly)
		{
			IsReadOnly = isReadOnly;
			// Pushes the new editability to every node, recursing into table children, and then to
			// the configuration.
			Items.ForEach(SetIsReadOnly);
			Configuration.SetIsReadOnly(isReadOnly);
		}

		private void SetIsReadOnly(ITreeNode treeNode)
		{
			// The type checks run in the order action, table, expression, so each node takes the
			// first branch it matches.
			if (treeNode.GetActionNode() is { } actionNode)
			{
				actionNode.IsEditable = IsNodesEditable;
			}
			else if (treeNode.GetExpressionCollectionNode() is { } expressionCollectionNode)
			{
				expressionCollectionNode.IsEditable = IsNodesEditable;
				expressionCollectionNode.Children.ForEach(SetIsReadOnly);
			}
			else if (treeNode.GetExpressionNode() is { } expressionNode)
			{
				expressionNode.IsEditable = IsNodesEditable;
			}
		}

		private void UpdateItemsIds(string[] ids)
		{
			// Renames in place only when the hub's table count matches the tree. A null, empty or
			// mismatched list is ignored, which leaves structural changes to the rebuild handlers.
			if (ids is null || !ids.Any() || ids.Length != ExpressionNodeCollections.Count)
			{
				return;
			}

			for (var i = 0; i < ids.Length; i++)
			{
				ExpressionNodeCollections[i].SetDisplayName(ids[i]);
			}
		}

		private void ClearItems()
		{
			_items.Clear();
		}

		private void AddItem(ITreeNode item)
		{
			_items.Add(item);
			// Applying the read-only state on insertion keeps each new node in step with the
			// current state.
			SetIsReadOnly(item);
		}

		private void InsertItem(int index, ITreeNode item)
		{
			_items.Insert(index, item);
			SetIsReadOnly(item);
		}

		#endregion
		#region Table Events Hooks

		protected void HubOnTableAdded(object sender, ItemAddedEventArgs<IExpressionTable> e)
		{
			EnhancedSecurity.AddAuditTrailEntryOperation(SecurityEditOperation);
			// Items.Count - 1 is the position of the add-table node and equals the number of
			// existing tables, so it serves as both the new table's index and its insert position.
			// For example, two tables plus the action node give Count 3, so the new table gets
			// index 2 and the action node moves to 3.
			var expressionCollectionNodeTable = CreateExpressionNodeTable(e.AddedItem.Id, Items.Count - 1);
			PopulateTableItems(e.AddedItem, expressionCollectionNodeTable);

			InsertItem(Items.Count - 1, expressionCollectionNodeTable);

			// The added table must hold at least one expression, since First throws on an empty
			// sequence. That expression is selected and opened for editing before the
			// add-expression node is appended.
			var firstExpressionNode = expressionCollectionNodeTable.Children.First().GetExpressionNode();
			firstExpressionNode.IsSelected = firstExpressionNode.IsInEditMode = true;

			expressionCollectionNodeTable.Children.Add(GetAddActionExpressionNode(expressionCollectionNodeTable.ExpressionTableIndex));
		}

		protected void HubOnTableRemoved(object sender, ItemRemovedEventArgs e)
		{
			EnhancedSecurity.AddAuditTrailEntryOperation(SecurityEditOperation);
			InitTablesFromDataHub();
			// After the rebuild, the table now at the removed index is selected, or the one before
			// it when the last table was removed. For example, removing index 2 of three tables
			// selects index 1; with no tables left, the selection is cleared.
			var iExpressionCollectionNode = GetExpressionTableNode(e.ZIndex);
			if (iExpressionCollectionNode != null)
				iExpressionCollectionNode.IsSelected = true;
			else
				SelectedTreeItem = null;
		}

		protected void HubOnTableIdUpdated(object sender, StringItemValueChangedEventArgs e)
		{
			EnhancedSecurity.AddAuditTrailEntryOperation(SecurityEditOperation);
			// Patches only the display name, and expects ZIndex to be a valid table position.
			ExpressionNodeCollections[e.ZIndex].SetDisplayName(e.NewValue);
		}

		protected void HubOnTableItemAdded(object sender, SubItemAddedEventArgs<IExpressionTableItem> e)
		{
			EnhancedSecurity.AddAuditTrailEntryOperation(SecurityEditOperation);
			int expressionTableIndex = e.ParentZIndex;
			// Children.Count - 1 equals the current number of expressions, so it is both the new
			// expression's index and its insert position just ahead of the add node. For example,
			// with two expressions Count is 3, and the new expression goes to index 2.
			var addedExpressionNode = CreateExpressionNode(e.AddedItem.Description, expressionTableIndex, ExpressionNodeCollections[expressionTableIndex].Children.Count - 1);
			ExpressionNodeCollections[expressionTableIndex].Children.Insert(ExpressionNodeCollections[expressionTableIndex].Children.Count - 1, addedExpressionNode);
			addedExpressionNode.IsSelected = addedExpressionNode.IsInEditMode = true;
		}

		protected void HubOnTableItemMoved(object sender, SubItemMovedEventArgs e)
		{
			EnhancedSecurity.AddAuditTrailEntryOperation(SecurityEditOperation);
			// Rebuilding renumbers every node, so the moved expression is then found by its new
			// index and selected.
			InitTablesFromDataHub();

			var parentNode = ExpressionNodeCollections.FirstOrDefault(t => t.ExpressionTableIndex == e.ParentZIndex);
			var movedNode = parentNode?.Children.OfType<IExpressionNode>()
				.FirstOrDefault(x => x.ExpressionIndex == e.NewZIndex);
			if (movedNode != null)
				movedNode.IsSelected = true;
		}


		protected void HubOnTableItemRemoved(object sender, SubItemRemovedEventArgs e)
		{
			EnhancedSecurity.AddAuditTrailEntryOperation(SecurityEditOperation);
			InitTablesFromDataHub();

			var parentNode = ExpressionNodeCollections.FirstOrDefault(t => t.ExpressionTableIndex == e.ParentZIndex);
			if (parentNode is null)
				return;

			// Selects the expression that took over the removed one's index, or the previous one
			// when the last expression was removed.
			var newNode = parentNode.Children.OfType<IExpressionNode>()
				.FirstOrDefault(x => x.ExpressionIndex == e.ZIndex);
			if (newNode is null)
				newNode = parentNode.Children.OfType<IExpressionNode>()
					.FirstOrDefault(x => x.ExpressionIndex == e.ZIndex - 1);

			if (newNode != null)
				newNode.IsSelected = true;
		}

		protected void OnTableItemDescriptionChanged(IExpressionNode expressionNode)
		{
			// Records an audit entry before passing the edited name to the subclass.
			EnhancedSecurity.AddAuditTrailEntryOperation(SecurityEditOperation);
			UpdateExpressionDescription(expressionNode.Name, expressionNode.ExpressionTableIndex,
				expressionNode.ExpressionIndex);
		}

		protected abstract void UpdateExpressionDescription(string description, int expressionTableIndex,
			int expressionIndex);

		protected void HubOnExpressionDescriptionChanged(object sender, SubItemValueChangedEventArgs e)
		{
			// Changes that come from the hub are applied with UpdateNameSilently and, unlike user
			// edits, add no audit entry.
			var parentNode = ExpressionNodeCollections.FirstOrDefault(t => t.ExpressionTableIndex == e.ParentZIndex);
			var changedNode = parentNode?.Children.OfType<IExpressionNode>()
				.FirstOrDefault(t => t.ExpressionIndex == e.ZIndex);
			changedNode?.UpdateNameSilently(e.UpdatedValue);
		}

		#endregion

		#region Configuration Events Hooks
		/// <summary>
		/// CheckBeginInvokeOnUI runs the rebuild at once on the UI thread and otherwise queues it
		/// there, because the rebuild changes the ObservableCollection exposed as Items.
		/// </summary>
		private void HubOnConfigReloaded(object sender, EventArgs e) =>
			DispatcherHelper.CheckBeginInvokeOnUI(InitTablesFromDataHub);

		private void HubOnConfigXmlChanged(object sender, EventArgs e)
		{
			// Only table ids are refreshed on an XML change. A null table list is passed on as
			// null and then ignored by UpdateItemsIds.
			var hubExpressionTables = GetExpressionTables();
			UpdateItemsIds(hubExpressionTables?.Select(a => a.Id).ToArray());
		}
		#endregion

		/// <summary>
		/// Falls back to zIndex - 1, so removing the last table still selects a neighbouring table.
		/// </summary>
		private IExpressionCollectionNode GetExpressionTableNode(int zIndex) =>
			ExpressionNodeCollections.FirstOrDefault(t => t.ExpressionTableIndex == zIndex) ??
			ExpressionNodeCollections.FirstOrDefault(t => t.ExpressionTableIndex == zIndex - 1);
	}
}
