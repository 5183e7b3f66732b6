/*
 * Supplies the advice variant of the validation configuration pane. It derives read-only state
 * from permission for EditOperation. After each config edit it records an audit entry and has the
 * hub check advice condition descriptions against the pre-edit model. It builds the property-grid
 * bindings XML: the advice condition file is used only when both a table and a condition in it are
 * selected, and the non-selected file is loaded unchanged otherwise.
 */
using NormeRex.Data.Xml;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.MatrixTransform.EditorControl.Helpers;
using IDependencyContainer = NormeRex.PlugIns.IDependencyContainer;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal class AdviceConfigurationViewModel : ValidationConfigurationViewModel
    {
        /// <summary>
        /// Bindings file used only when both a table and a condition within it are selected.
        /// </summary>
        private const string BindingsFileName = "AdviceCondition";

        public AdviceConfigurationViewModel(IDependencyContainer container) : base(container)
        {
        }

        public override string TableName => "Advice";

        /// <summary>
        /// Read-only whenever the user cannot perform EditOperation; the base IsReadOnly also ORs
        /// in the explicit read-only state.
        /// </summary>
        public override bool HasReadOnlyPermissions => !EnhancedSecurity.CanPerformOperation(EditOperation);

        protected override string GetGeneralTitle()
        {
            return "Advice Configuration";
        }

        /// <summary>
        /// Multi-selection shows the same title as a general selection.
        /// </summary>
        protected override string GetMultiSelectedTitle()
        {
            return GetGeneralTitle();
        }

        #region Overrides of ConfigurationViewModelBase
        protected override void HandleConfigXmlUpdated(MatrixTransformAnalysis oldModel)
        {
            // The audit entry is written before the hub check runs on the same edit.
            EnhancedSecurity.AddAuditTrailEntryOperation(EditOperation);
            // Passes the model captured before parsing, together with the current selection, so
            // the hub can compare it with the new state.
            Hub.CheckAdviceConditionDescriptionUpdated(oldModel, SelectedTableIndex, SelectedTableItemIndex);
        }
        #endregion

        #region Overrides of ConfigurationViewModelBase
        protected override void UpdateBindings()
        {
            // GetBindingsFileName also sets IsNonSelectedBinding, so the flag always matches the
            // file loaded here.
            var document = BindingsUpdateHelper.LoadBindingsDocument(GetBindingsFileName());
            if (SelectedTableIndex > -1)
            {
                if (SelectedTableItemIndex > -1)
                {
                    // Placeholders "0" become the table index and the condition placeholders
                    // become the condition index, e.g. table 2, condition 5.
                    BindingsUpdateHelper.UpdateBindingsIndexes(document, DefaultIndexValue, SelectedTableIndex);
                    BindingsUpdateHelper.UpdateBindingsIndexes(document, DefaultConditionIndexValue, SelectedTableItemIndex);

                    // Hub sample types are joined without spaces, e.g. A and B give "A,B", and
                    // become the default of the condition's Sample Types property.
                    var sampleTypes = string.Join(",", Hub.SampleTypes);
                    BindingsUpdateHelper.UpdatePropertyAttribute(document, "Condition", "Sample Types", "DefaultValue", sampleTypes);
                }
            }
            // The setter raises PropertyChanged, so the view reloads the bindings.
            Bindings = document.ToString();
        }
        #endregion

        #region Private
        /// <summary>
        /// An index of -1 means nothing is selected, and a table alone does not count as a
        /// selection here.
        /// </summary>
        private string GetBindingsFileName()
        {
            if (SelectedTableIndex > -1)
            {
                if (SelectedTableItemIndex > -1)
                {
                    IsNonSelectedBinding = false;
                    return BindingsFileName;
                }
            }

            IsNonSelectedBinding = true;
            return EmptyBindingsFileName;
        }
        #endregion
    }
}
