/*
 * Connects the shared expression-table tree section to the evaluation tables held by Hub. Each
 * add, remove, move and describe action from the base class is forwarded to the matching Hub
 * evaluation call, and Hub's evaluation events are routed back to the base class handlers so the
 * tree follows those changes. Menu labels, node names and the security operation are supplied
 * through overridden properties.
 */
namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Security;
    using NormeRex.MatrixTransform.EditorControl.Models;
    using NormeRex.PlugIns;

    internal class EvaluationSectionViewModel : ExpressionsTableTreeSectionViewModelBase<EvaluationConfigurationViewModel>
    {
        public EvaluationSectionViewModel(IDependencyContainer container) : base(container)
        {
        }

        protected override Operation SecurityEditOperation => Operations.EditEvaluation;

        protected override string ExpressionNodeName => "Expression";

        protected override string AddActionTableNodeName => "Add Evaluation Table";

        protected override string AddActionExpressionNodeName => "Add Evaluation";

        protected override string AddTableMenuItemName => "Evaluation Table";

        protected override string AddExpressionMenuItemName => "Evaluation";

        /// <summary>
        /// Checks the same operation as SecurityEditOperation, passing the two false flags
        /// unchanged.
        /// </summary>
        public override bool CanEditTables => EnhancedSecurity.CanPerformOperation(Operations.EditEvaluation, false, false);

        protected override void RegisterEvents()
        {
            // Every handler added here is removed in UnregisterEvents, so the two lists must stay
            // in step; a handler left attached keeps this view model reachable from Hub and still
            // receiving events after disposal.
            Hub.EvaluationTableAdded += HubOnTableAdded;
            Hub.EvaluationTableRemoved += HubOnTableRemoved;
            Hub.EvaluationTableIdUpdated += HubOnTableIdUpdated;
            Hub.EvaluationAdded += HubOnTableItemAdded;
            Hub.EvaluationMoved += HubOnTableItemMoved;
            Hub.EvaluationRemoved += HubOnTableItemRemoved;
            Hub.EvaluationDescriptionChanged += HubOnExpressionDescriptionChanged;
            base.RegisterEvents();
        }

        protected override void UnregisterEvents()
        {
            Hub.EvaluationTableAdded -= HubOnTableAdded;
            Hub.EvaluationTableRemoved -= HubOnTableRemoved;
            Hub.EvaluationTableIdUpdated -= HubOnTableIdUpdated;
            Hub.EvaluationAdded -= HubOnTableItemAdded;
            Hub.EvaluationMoved -= HubOnTableItemMoved;
            Hub.EvaluationRemoved -= HubOnTableItemRemoved;
            Hub.EvaluationDescriptionChanged -= HubOnExpressionDescriptionChanged;
            base.UnregisterEvents();
        }

        /// <summary>
        /// Returns null when Hub.EvaluationTables is null; otherwise returns an array copy, so
        /// later changes to Hub's collection do not alter the list already returned.
        /// </summary>
        protected override IReadOnlyList<IExpressionTable> GetExpressionTables() => Hub.EvaluationTables?.ToArray();
        protected override void AddExpressionTable() => Hub.AddEvaluationTable();
        /// <summary>
        /// Indexes are passed to Hub unchanged, so they must refer to Hub's current table and item
        /// order.
        /// </summary>
        protected override void AddExpression(int expressionTableIndex) => Hub.AddEvaluation(expressionTableIndex);
        protected override void RemoveExpressionTable(int expressionTableIndex) => Hub.RemoveEvaluationTable(expressionTableIndex);
        protected override void RemoveExpression(int expressionTableIndex, int expressionIndex) =>
            Hub.RemoveEvaluation(expressionTableIndex, expressionIndex);

        protected override void MoveExpression(int expressionTableIndex, int expressionIndex, ListItemMoveDirection direction) =>
            Hub.MoveEvaluation(expressionTableIndex, expressionIndex, direction);

        protected override void UpdateExpressionDescription(string description, int expressionTableIndex, int expressionIndex) =>
            Hub.UpdateEvaluationDescription(description, expressionTableIndex, expressionIndex);

        /// <summary>
        /// Disposal only detaches the event handlers, and it also runs base.UnregisterEvents
        /// through the override above.
        /// </summary>
        protected override void DisposeExecute()
        {
            UnregisterEvents();
        }
    }
}
