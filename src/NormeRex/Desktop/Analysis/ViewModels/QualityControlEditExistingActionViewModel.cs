/*
 * Ribbon action that loads a saved QC configuration into the wizard. When run, it invokes the
 * supplied callback, such as closing the parent drop-down, and writes an audit entry. It then asks
 * for a *.qc.xml file in the assay's QC folder; only if one is chosen does it open the wizard on
 * that file and hand the result to the base handler.
 */
using NormeRex.Assets;
using NormeRex.Data.Xml;
using NormeRex.Desktop.QualityControl.Wizard;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using System;

namespace NormeRex.Desktop.Analysis.ViewModels
{
    public class QualityControlEditExistingActionViewModel : QualityControlActionViewModelBase
    {
        private readonly Action onInvoked;

        #region Constructors

        public QualityControlEditExistingActionViewModel(IDependencyContainer container, Action onInvoked)
            : base(container)
        {
            this.onInvoked = onInvoked;

            Label = "Existing Configuration";
            IconSource = Actions.QcOpen;
        }

        #endregion Constructors

        #region Properties

        private Action OnInvoked => onInvoked;

        private IAssayData AssayData => Container.Resolve<IAssayData>();

        private IFileDialog FileDialog => Container.Resolve<IFileDialog>();

        #endregion Properties

        #region Methods

        protected override void CommandExecute()
        {
            OnInvoked();

            Security.AddAuditTrailEntryOperation(Operations.EditProtocolQC);
            string path;
            // If the dialog is cancelled, TryOpenFile returns false and nothing more happens, but
            // the audit entry above has already been written.
            if (FileDialog.TryOpenFile(AssayData.QualityControlFolderPath, out path, MainWindow.Self, "Quality Control Files (*.qc.xml)|*.qc.xml", "qc.xml"))
            {
                var result = ShowWizard(path);
                HandleResult(result);
            }
        }

        private QualityControlWizardResult ShowWizard(string filePath)
        {
            var settings = GetQualityControlWizardSettings();
            return QualityControlWizard.OpenExistingQualityControlWizard(filePath, settings);
        }

        /// <summary>
        /// Left empty, so unlike the Edit and Remove actions this one does not change its
        /// availability when the QC setup changes.
        /// </summary>
        public override void OnChanged(NormeRex.Data.Xml.QualityControl value)
        {
        }

        #endregion Methods

    }
}
