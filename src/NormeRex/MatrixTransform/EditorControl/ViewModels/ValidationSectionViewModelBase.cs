/*
 * Shared base for validation sections: it fixes the expression node label to "Condition" and ties
 * table editing to the EditValidation security operation, which CanEditTables checks again on
 * every read.
 */
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal abstract class ValidationSectionViewModelBase<TConfiguration> : ExpressionsTableTreeSectionViewModelBase<TConfiguration>
        where TConfiguration : ExpressionsTableConfigurationViewModelBase
    {
        protected ValidationSectionViewModelBase(IDependencyContainer container)
            : base(container)
        {
        }

        protected override Operation SecurityEditOperation => Operations.EditValidation;

        protected override string ExpressionNodeName => "Condition";

        public override bool CanEditTables => EnhancedSecurity.CanPerformOperation(SecurityEditOperation, false, false);
    }
}
