/*
 * Configuration view model for the selected validation condition. It builds the property-editor
 * bindings XML for the current table and condition selection, and rebuilds it whenever the hub
 * adds or removes a transform. Both edit permission and the audit trail use the EditValidation
 * operation. After a configuration edit, HandleConfigXmlUpdated records the audit entry and asks
 * the hub to validate the change against the previous model.
 */
using NormeRex.Desktop.Security;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.EditorControl.Helpers;
using NormeRex.PlugIns;
using System.Linq;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal class ValidationConfigurationViewModel : ExpressionsTableConfigurationViewModelBase
    {
        private const string BindingsFileName = "ValidationCondition";

        /// <summary>
        /// This index text is passed to UpdateBindingsIndexes together with SelectedTableItemIndex,
        /// just as "0" is passed with SelectedTableIndex.
        /// </summary>
        protected const string DefaultConditionIndexValue = "-1";

        protected readonly Operation EditOperation = Operations.EditValidation;

        public ValidationConfigurationViewModel(IDependencyContainer container)
            : base(container)
        {
            Hub.TransformAdded += HubOnTransformsUpdated;
            Hub.TransformRemoved += HubOnTransformsUpdated;
        }

        public override bool HasReadOnlyPermissions => !EnhancedSecurity.CanPerformOperation(EditOperation, false, false);

        public override string Title => GetSingleSelectionTitle();

        public override string TableName => "Validation";

        protected override void UpdateBindings()
        {
            // GetBindingsFileName also sets IsNonSelectedBinding, so that flag is current before
            // Bindings changes.
            var bindingsDocument = BindingsUpdateHelper.LoadBindingsDocument(GetBindingsFileName());

            // Both indexes must be above -1, the no-selection value; if either is missing, the
            // empty bindings file is loaded and left unchanged.
            if (SelectedTableIndex > -1 && SelectedTableItemIndex > -1)
            {
                BindingsUpdateHelper.UpdateBindingsIndexes(bindingsDocument, "0", SelectedTableIndex);
                BindingsUpdateHelper.UpdateBindingsIndexes(bindingsDocument, DefaultConditionIndexValue, SelectedTableItemIndex);
                // Sample types are joined with commas, so types A and B give "A,B", which becomes
                // the DefaultValue of the "Sample Types" entry under "General".
                var sampleTypesValue = string.Join(",", Hub.SampleTypes);
                BindingsUpdateHelper.UpdatePropertyAttribute(bindingsDocument, "General", "Sample Types", "DefaultValue", sampleTypesValue, Accessors.StringHolder.StringSlot);
            }

            Bindings = bindingsDocument.ToString();
        }

        private string GetBindingsFileName()
        {
            if (SelectedTableIndex > -1 && SelectedTableItemIndex > -1)
            {
                IsNonSelectedBinding = false;
                return BindingsFileName;
            }

            IsNonSelectedBinding = true;
            return EmptyBindingsFileName;
        }

        private void HubOnTransformsUpdated(object sender, System.EventArgs e)
        {
            UpdateBindings();
        }

        protected override string GetGeneralTitle() => "Condition Configuration";

        protected override string GetMultiSelectedTitle() => GetGeneralTitle();

        protected override void DisposeExecute()
        {
        }

        protected override void HandleConfigXmlUpdated(MatrixTransformAnalysis oldModel)
        {
            // The audit entry is written before the hub validates the change against oldModel and
            // the current selection.
            EnhancedSecurity.AddAuditTrailEntryOperation(EditOperation);

            Hub.ValidateValidationUpdated(oldModel, SelectedTableIndex, SelectedTableItemIndex);
        }
    }
}
