/*
 * Validation version of the expression-table tree section. Each abstract hook of the base maps to
 * the hub's validation-table and condition operations, passing table and expression indexes
 * straight through. RegisterEvents attaches seven hub events to the base class's handlers before
 * calling the base, and UnregisterEvents detaches the same seven. The label properties set the
 * text shown for adding tables and conditions.
 */
using NormeRex.Desktop.Security;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.EditorControl.Helpers;
using NormeRex.MatrixTransform.EditorControl.Models;
using NormeRex.PlugIns;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal class ValidationSectionViewModel : ValidationSectionViewModelBase<ValidationConfigurationViewModel>
    {
        public ValidationSectionViewModel(IDependencyContainer container)
            : base(container)
        {
        }

        protected override string AddActionTableNodeName => "Add Validation Table";

        protected override string AddActionExpressionNodeName => "Add Validation";

        protected override string AddTableMenuItemName => "Validation Table";

        protected override string AddExpressionMenuItemName => "Validation";

        protected override void RegisterEvents()
        {
            // Condition events go to the base's generic table-item handlers, and description
            // changes go to its expression-description handler.
            Hub.ValidationTableAdded += HubOnTableAdded;
            Hub.ValidationTableRemoved += HubOnTableRemoved;
            Hub.ValidationTableUpdated += HubOnTableIdUpdated;
            Hub.ConditionAdded += HubOnTableItemAdded;
            Hub.ConditionRemoved += HubOnTableItemRemoved;
            Hub.ConditionMoved += HubOnTableItemMoved;
            Hub.ConditionDescriptionChanged += HubOnExpressionDescriptionChanged;

            base.RegisterEvents();
        }

        /// <summary>
        /// This must detach the same seven handlers that RegisterEvents attaches; the order
        /// differs, but the set is identical.
        /// </summary>
        protected override void UnregisterEvents()
        {
            Hub.ValidationTableAdded -= HubOnTableAdded;
            Hub.ValidationTableUpdated -= HubOnTableIdUpdated;
            Hub.ValidationTableRemoved -= HubOnTableRemoved;
            Hub.ConditionAdded -= HubOnTableItemAdded;
            Hub.ConditionRemoved -= HubOnTableItemRemoved;
            Hub.ConditionMoved -= HubOnTableItemMoved;
            Hub.ConditionDescriptionChanged -= HubOnExpressionDescriptionChanged;

            base.UnregisterEvents();
        }

        /// <summary>
        /// Returns null when the hub has no validation tables; otherwise it returns an array copy
        /// taken at call time.
        /// </summary>
        protected override IReadOnlyList<IExpressionTable> GetExpressionTables() => Hub.ValidationTables?.ToArray();

        protected override void AddExpressionTable() => Hub.AddValidationTable();

        protected override void AddExpression(int expressionTableIndex) => Hub.AddCondition(expressionTableIndex);

        protected override void RemoveExpressionTable(int expressionTableIndex) => Hub.RemoveValidationTable(expressionTableIndex);

        protected override void RemoveExpression(int expressionTableIndex, int expressionIndex) => Hub.RemoveCondition(expressionTableIndex, expressionIndex);

        protected override void MoveExpression(int expressionTableIndex, int expressionIndex, ListItemMoveDirection direction) => Hub.MoveCondition(expressionTableIndex, expressionIndex, direction);

        protected override void UpdateExpressionDescription(string description, int expressionTableIndex, int expressionIndex) => Hub.UpdateConditionDescription(description, expressionTableIndex, expressionIndex);

        protected override void DisposeExecute()
        {
            // Disposal only detaches the hub events.
            UnregisterEvents();
        }
    }
}
