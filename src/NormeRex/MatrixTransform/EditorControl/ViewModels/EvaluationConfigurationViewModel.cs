/*
 * Evaluation variant of the expressions-table configuration pane. Edit permission and the audit
 * entry both use EditEvaluation, and the hub validates each edit against the pre-edit model.
 * Bindings are rebuilt after an edit only when the selected evaluation's numerical formatting type
 * changed. The bindings file depends on the selection: the per-evaluation file when both a table
 * and an evaluation are selected, the table file when only a table is selected, and the
 * non-selected file otherwise. For a selected evaluation, the Precision minimum becomes "1" for
 * significant figures and "0" for any other type.
 */
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Security;
using NormeRex.MatrixTransform.EditorControl.Helpers;
using NormeRex.PlugIns;
using IDependencyContainer = NormeRex.PlugIns.IDependencyContainer;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal class EvaluationConfigurationViewModel : ExpressionsTableConfigurationViewModelBase
    {
        private const string BindingsEvaluationFileName = "Evaluation";
        private const string BindingsEvaluationTableFileName = "Evaluation Table";
        /// <summary>
        /// Evaluation index placeholder, distinct from DefaultIndexValue "0", which marks the table
        /// index.
        /// </summary>
        private const string DefaultEvaluationIndexValue = "-1";

        public EvaluationConfigurationViewModel(IDependencyContainer container) : base(container)
        {
        }

        public override string Title => GetSingleSelectionTitle();
        public override string TableName => BindingsEvaluationFileName;
        public override bool HasReadOnlyPermissions => !EnhancedSecurity.CanPerformOperation(Operations.EditEvaluation);

        #region Overrides of ConfigurationViewModelBase

        protected override string GetGeneralTitle()
        {
            return "Table Configuration";
        }

        protected override string GetMultiSelectedTitle()
        {
            return "Expression Configuration";
        }

        protected override void HandleConfigXmlUpdated(MatrixTransformAnalysis oldModel)
        {
            EnhancedSecurity.AddAuditTrailEntryOperation(Operations.EditEvaluation);
            Hub.ValidateEvaluationUpdated(oldModel, SelectedTableIndex, SelectedTableItemIndex);

            // Both indexes must be selected; otherwise both types stay null and no rebuild
            // happens.
            var isValidIndex = SelectedTableIndex >= 0 && SelectedTableItemIndex >= 0;
            // The same selection is read from the old and the new model; a missing formatting
            // counts as null, so adding or removing it also triggers a rebuild.
            var previousNumericalFormattingType = isValidIndex
                ? oldModel.EvaluationTables.ElementAt(SelectedTableIndex).Evaluation[SelectedTableItemIndex].NumericalFormatting?.Type
                : null;
            var actualNumericalFormattingType = isValidIndex
                ? Hub.EvaluationTables.ElementAt(SelectedTableIndex).Evaluation[SelectedTableItemIndex].NumericalFormatting?.Type
                : null;
            if (previousNumericalFormattingType != actualNumericalFormattingType)
            {
                UpdateBindings();
            }
        }
        #endregion

        #region Overrides of ConfigurationViewModelBase
        protected override void UpdateBindings()
        {
            var document = BindingsUpdateHelper.LoadBindingsDocument(GetBindingsFileName());

            // Specific item bindings updated
            if (SelectedTableIndex > -1)
            {
                if (SelectedTableItemIndex > -1)
                {
                    var numericalFormattingType =
                        Hub.EvaluationTables.ElementAt(SelectedTableIndex)
                            .Evaluation[SelectedTableItemIndex]
                            .NumericalFormatting?.Type;
                    // Significant figures need a precision of at least 1, while other types allow
                    // 0; e.g. switching to SignificantFigures raises Min from "0" to "1".
                    var intMinImportance = numericalFormattingType == NumericalFormattingType.SignificantFigures
                        ? "1"
                        : DefaultIndexValue;
                    BindingsUpdateHelper.UpdatePropertyAttribute(document, "Numerical Formatting", "Precision", "Min", intMinImportance);
                }
            }
            // Index replacement runs for every file, including the table and non-selected ones,
            // with -1 substituted when nothing is selected.
            BindingsUpdateHelper.UpdateBindingsIndexes(document, DefaultIndexValue, SelectedTableIndex);
            BindingsUpdateHelper.UpdateBindingsIndexes(document, DefaultEvaluationIndexValue, SelectedTableItemIndex);

            Bindings = document.ToString();
        }
        #endregion

        #region Private
        private string GetBindingsFileName()
        {
            if (SelectedTableIndex > -1)
            {
                if (SelectedTableItemIndex > -1)
                {
                    IsNonSelectedBinding = false;
                    return BindingsEvaluationFileName;
                }

                // A table with no evaluation selected uses the table file; any item index below -1
                // falls through to the non-selected file.
                if (SelectedTableItemIndex == -1)
                {
                    IsNonSelectedBinding = false;
                    return BindingsEvaluationTableFileName;
                }
            }

            IsNonSelectedBinding = true;
            return EmptyBindingsFileName;
        }
        #endregion

        /// <summary>
        /// Empty override, so nothing is detached and base disposal is not invoked.
        /// </summary>
        protected override void DisposeExecute()
        {
        }
    }
}
