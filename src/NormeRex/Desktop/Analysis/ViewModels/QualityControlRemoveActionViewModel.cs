using NormeRex.Assets;
using NormeRex.PlugIns;

namespace NormeRex.Desktop.Analysis.ViewModels
{
    public class QualityControlRemoveActionViewModel : QualityControlActionViewModelBase
    {
        public QualityControlRemoveActionViewModel(IDependencyContainer container)
            : base(container)
        {
            Label = "Remove";
            IconSource = Actions.QcRemove;
        }

        protected override void CommandExecute()
        {
            ProtocolQCGateway.Remove();
            // Announces the edit so other views refresh after the setup is removed.
            DataHub.RaisePackageEdited(false, false, true);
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
