/*
 * Connects the advice section of the editor to the hub. Each generic table or expression operation
 * from the base class is forwarded unchanged to the matching advice call on the hub. Hub advice
 * events are routed to the base's generic handlers. Handlers are attached in RegisterEvents and
 * detached in UnregisterEvents, each calling base afterwards, and disposal only detaches them. The
 * type argument ties this section to AdviceConfigurationViewModel as its detail pane.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.EditorControl.Models;
using NormeRex.PlugIns;
using IDependencyContainer = NormeRex.PlugIns.IDependencyContainer;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal class AdviceSectionViewModel : ValidationSectionViewModelBase<AdviceConfigurationViewModel>
    {
        public AdviceSectionViewModel(IDependencyContainer container) : base(container)
        {
        }

        /// <summary>
        /// Labels the base class shows for the add actions and the add menu items.
        /// </summary>
        protected override string AddActionTableNodeName => "Add Advice Table";
        protected override string AddActionExpressionNodeName => "Add Advice Condition";
        protected override string AddTableMenuItemName => "Advice Table";
        protected override string AddExpressionMenuItemName => "Advice Condition";

        /// <summary>
        /// This set must match UnregisterEvents exactly, or a handler left on the hub keeps this
        /// instance reachable and still reacting after disposal.
        /// </summary>
        protected override void RegisterEvents()
        {
            Hub.AdviceTableAdded += HubOnTableAdded;
            Hub.AdviceTableRemoved += HubOnTableRemoved;
            Hub.AdviceTableUpdated += HubOnTableIdUpdated;
            Hub.AdviceConditionAdded += HubOnTableItemAdded;
            Hub.AdviceConditionMoved += HubOnTableItemMoved;
            Hub.AdviceConditionRemoved += HubOnTableItemRemoved;
            Hub.AdviceConditionDescriptionChanged += HubOnExpressionDescriptionChanged;

            base.RegisterEvents();
        }

        protected override void UnregisterEvents()
        {
            Hub.AdviceTableAdded -= HubOnTableAdded;
            Hub.AdviceTableRemoved -= HubOnTableRemoved;
            Hub.AdviceTableUpdated -= HubOnTableIdUpdated;
            Hub.AdviceConditionAdded -= HubOnTableItemAdded;
            Hub.AdviceConditionMoved -= HubOnTableItemMoved;
            Hub.AdviceConditionRemoved -= HubOnTableItemRemoved;
            Hub.AdviceConditionDescriptionChanged -= HubOnExpressionDescriptionChanged;

            base.UnregisterEvents();
        }

        /// <summary>
        /// Yields null when the hub has no advice tables; ToArray takes a snapshot, so later hub
        /// changes do not alter the returned list.
        /// </summary>
        protected override IReadOnlyList<IExpressionTable> GetExpressionTables() => Hub.AdviceTables?.ToArray();
        protected override void AddExpressionTable() => Hub.AddAdviceTable();


        /// <summary>
        /// Table and condition indexes are passed to the hub unchanged.
        /// </summary>
        protected override void AddExpression(int expressionTableIndex) =>
            Hub.AddAdviceCondition(expressionTableIndex);

        protected override void RemoveExpressionTable(int expressionTableIndex) =>
            Hub.RemoveAdviceTable(expressionTableIndex);

        protected override void RemoveExpression(int expressionTableIndex, int expressionIndex) =>
            Hub.RemoveAdviceCondition(expressionTableIndex, expressionIndex);

        protected override void MoveExpression(int expressionTableIndex, int expressionIndex,
            ListItemMoveDirection direction) =>
            Hub.MoveAdviceCondition(expressionTableIndex, expressionIndex, direction);

        protected override void UpdateExpressionDescription(string description, int expressionTableIndex,
            int expressionIndex) =>
            Hub.UpdateAdviceConditionDescription(description, expressionTableIndex, expressionIndex);

        /// <summary>
        /// Only this section's hub handlers are detached here.
        /// </summary>
        protected override void DisposeExecute()
        {
            UnregisterEvents();
        }
    }
}
