/*
 * Opens the new-protocol wizard for the desktop application and turns its outcome into a
 * ProtocolWizardResult. The dialog first checks that the user has permission and that wizard
 * settings exist. It then runs ProtocolWizardRunner inside a child container that lasts only for
 * one run. A successful run gives the protocol path, the launch flag and, when a raw data file was
 * imported, serialized analysis launch arguments. Services are resolved from the injected
 * container each time one of the private properties is read.
 */
using System;
using ImportWizard;
using NormeRex.CommandLine.Desktop;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.ProtocolWizard;

namespace NormeRex.Desktop.ProtocolWizard
{
    public class ProtocolWizardDialog : IProtocolWizardDialog
    {
        public ProtocolWizardDialog(IDependencyContainer container)
        {
            Container = container ?? throw new ArgumentNullException(nameof(container));
        }

        private IDependencyContainer Container { get; }

        /// <summary>
        /// Not cached: every read resolves the service from the container again.
        /// </summary>
        private ISecurityManagerClient SecurityManager => Container.Resolve<ISecurityManagerClient>();

        private IMessageBoxManager MessageBoxManager => Container.Resolve<IMessageBoxManager>();

        private ICommonSettings CommonSettings => Container.Resolve<ICommonSettings>();

        private IAssayDataProvider AssayDataProvider => Container.Resolve<IAssayDataProvider>();

        private AnalysisArgumentsOperations AnalysisArgumentsOperations => Container.Resolve<AnalysisArgumentsOperations>();

        public ProtocolWizardResult Show(string protocolName = null, string[] importRawFiles = null)
        {
            // A failed check returns a failed result without throwing. It also happens before any
            // child container is created.
            if (!CanStartProtocolWizard())
                return ProtocolWizardResult.CreateFailed();

            try
            {
                // The child container and the runner are both disposed when the using blocks end,
                // including when the result is returned.
                using (var childContainer = Container.CreateChildContainer())
                using (var protocolWizardRunner = childContainer.Resolve<ProtocolWizardRunner>())
                {
                    var dialogResult = protocolWizardRunner.ShowWizard(protocolName, importRawFiles);
                    return !dialogResult.IsSuccess
                        ? ProtocolWizardResult.CreateFailed()
                        : CreateProtocolWizardResult(dialogResult);
                }
            }
            catch (Exception exception)
            {
                // Only exceptions raised while the wizard runs are wrapped here. Exceptions from
                // CanStartProtocolWizard are outside the try block and propagate unchanged.
                throw new ApplicationUserMessageException(
                    "New protocol wizard could not be started. Please contact support for more information.",
                    exception);
            }
        }

        private bool CanStartProtocolWizard()
        {
            // A denied permission returns false here without showing a message from this method.
            if (!SecurityManager.CanPerformOperation(Operations.NewProtocol, true, true))
            {
                return false;
            }

            // Missing wizard settings are reported to the user with the expected Settings folder
            // under the data root. The wizard then does not start.
            if (CommonSettings.ProtocolWizardSettings == null)
            {
                MessageBoxManager.Show(
                    $"The New Protocol Wizard could not be started because a settings file could not be found at:\r\n\r\n" +
                    $"{AssayDataProvider.DataRootFilePath}\\Settings\r\n\r\n" +
                    $"Please review your Assay Data Folder Root folder. If necessary, change the folder root under File | Data.",
                    "New Protocol Wizard",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Hand,
                    null);
                return false;
            }

            return true;
        }

        private ProtocolWizardResult CreateProtocolWizardResult(WizardResult dialogResult)
        {
            // Serializes the raw data path into launch arguments and passes them with the protocol
            // file path and the launch flag.
            return ProtocolWizardResult.CreateSuccess(
                dialogResult.ProtocolFilePath, dialogResult.ShouldLaunchProtocol, CreateImportedRawDataLaunchParams(dialogResult.RawDataFilePath));
        }

        private string CreateImportedRawDataLaunchParams(string rawDataFilePath)
        {
            // A null or empty path gives an empty string, not null, so the result carries no
            // raw-data arguments.
            if (string.IsNullOrEmpty(rawDataFilePath))
            {
                return "";
            }

            // Sets Calculate together with the imported file path before the parameters are
            // serialized.
            var launchParams = new AnalysisLaunchParameters
            {
                RawDataFilePath = rawDataFilePath,
                Calculate = true
            };

            return AnalysisArgumentsOperations.Serialize(launchParams);
        }
    }
}
