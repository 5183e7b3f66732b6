/*
 * Opens the QC wizard as a modal dialog, either for a new QC or for an existing QC passed in
 * memory or as a file path. Each entry point asks the factory resolved from the container for a
 * context, and RunWizard shows the window and turns the dialog result into a
 * QualityControlWizardResult. Only the new-QC path checks permission, and it returns null when
 * permission is denied, whereas a context that cannot be built yields a failed result.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Threading;
using NormeRex.Desktop.QualityControl.Wizard.ViewModels;
using NormeRex.Desktop.QualityControl.Wizard.Views;
using NormeRex.Desktop.Security;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Desktop.QualityControl.Wizard
{
    public class QualityControlWizard
    {
        private readonly IDependencyContainer _container;

        public QualityControlWizard(IDependencyContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            _container = container;
        }

        private IDependencyContainer Container => _container;

        /// <summary>
        /// Resolved from the container on every access rather than cached.
        /// </summary>
        private QualityControlWizardContextFactory ContextFactory => Container.Resolve<QualityControlWizardContextFactory>();

        private ISecurityManagerClient SecurityManager => Container.Resolve<ISecurityManagerClient>();

        public QualityControlWizardResult NewQualityControlWizard(QualityControlWizardSettings settings)
        {
            // Callers must handle both a null return here and a failed result from RunWizard.
            if (!CanEdit(settings))
            {
                return null;
            }

            var context = ContextFactory.CreateContext(settings);

            return RunWizard(context, settings.Owner);
        }

        public QualityControlWizardResult OpenExistingQualityControlWizard(Data.Xml.QualityControl qualityControl, QualityControlWizardSettings settings)
        {
            var context = ContextFactory.CreateContext(qualityControl, settings);

            return RunWizard(context, settings.Owner);
        }

        public QualityControlWizardResult OpenExistingQualityControlWizard(string qcFilePath, QualityControlWizardSettings settings)
        {
            var context = ContextFactory.CreateContext(qcFilePath, settings);

            return RunWizard(context, settings.Owner);
        }

        private bool CanEdit(QualityControlWizardSettings wizardSettings)
        {
            // A settings object with a measurement, where IsExternalQCEditor is true, asks for
            // EditProtocolQC; without one it asks for EditQCFile.
            return SecurityManager.CanPerformOperation(wizardSettings.IsExternalQCEditor ? Operations.EditProtocolQC : Operations.EditQCFile, true, true);
        }

        private QualityControlWizardResult RunWizard(QualityControlWizardContext context, Window owner = null)
        {
            // The factory returns null when a QC file cannot be read, after it has already shown a
            // message to the user.
            if (context == null)
            {
                return QualityControlWizardResult.CreateFailed();
            }

            // MvvmLight's helper captures the dispatcher of the calling thread, so this must run
            // on the UI thread before the view models use it.
            DispatcherHelper.Initialize();

            // The context is registered in a child container so that the step view models resolve
            // this same instance while the parent container is left unchanged.
            var container = Container.CreateChildContainer();

            container.RegisterInstance(context);

            var step = new DataSpecificationStepViewModel(container);
            var vm = new QualityControlWizardViewModel();
            vm.Init(step);

            // The window's Container comes from the parent container, not from the child that
            // holds the context.
            var success = new WizardMainWindow(vm)
            {
                Owner = owner,
                Container = Container.Resolve<IDependencyContainer>()
            }.ShowDialog();

            // ShowDialog returns a nullable bool, so both false and null lead to a failed result.
            if (success == true)
            {
                // The values are read from the context after the dialog closes, so they include
                // whatever the wizard steps changed.
                return QualityControlWizardResult.CreateSuccess(context.QCFilePath, context.AddQCContentToReport, context.Settings, context.IsSaved);
            }

            return QualityControlWizardResult.CreateFailed();
        }
    }
}
