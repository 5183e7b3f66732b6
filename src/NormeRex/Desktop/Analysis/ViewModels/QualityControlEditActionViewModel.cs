/*
 * Ribbon action that edits the protocol's current QC setup. It writes an audit entry, opens the
 * wizard on the setup read from the gateway, and passes the wizard's result to the base handler.
 */
using NormeRex.Assets;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.Desktop.QualityControl.Wizard;

namespace NormeRex.Desktop.Analysis.ViewModels
{
    public class QualityControlEditActionViewModel : QualityControlActionViewModelBase
    {
        public QualityControlEditActionViewModel(IDependencyContainer container)
           : base(container)
        {
            Label = "Edit";
            IconSource = Actions.QcEdit;
        }

        protected override void CommandExecute()
        {
            var result = ShowWizard();
            HandleResult(result);

        }

        private QualityControlWizardResult ShowWizard()
        {
            // The audit entry is written before the wizard opens, so it is recorded whatever the
            // wizard returns.
            Security.AddAuditTrailEntryOperation(Operations.EditProtocolQC);
            var settings = GetQualityControlWizardSettings();
            var qc = ProtocolQCGateway.Get();
            return QualityControlWizard.OpenExistingQualityControlWizard(qc, settings);
        }

        /// <summary>
        /// Offered while the protocol holds a QC setup (the Add drop-down is offered while it holds none).
        /// </summary>
        public override void OnChanged(NormeRex.Data.Xml.QualityControl value)
        {
            IsAvailable = value != null;
        }
    }
}
