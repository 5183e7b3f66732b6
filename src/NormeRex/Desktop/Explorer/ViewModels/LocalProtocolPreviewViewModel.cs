/*
 * Builds a preview for an assay protocol package on disk. The constructor opens the package once
 * and copies its name, logo, overview, PDF link and resource references into base-class state. It
 * also records whether the package's electronic signatures validate. Commands bound to the view
 * then sign, edit or launch the same file path. Launching, directly or with options, passes a
 * permission check and then an approval check before the package is handed to the editors. The
 * protocol editor command bypasses both checks.
 */
using App.PackageSignatures;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Signatures;
using Operations = NormeRex.Desktop.Security.Operations;

namespace NormeRex.Desktop.Explorer.ViewModels
{
    public class LocalProtocolPreviewViewModel : AssayPreviewViewModelBase, IOverviewModel, ICanBeElectronicallySigned
    {
        private readonly string _assayProtocolFilePath;
        private readonly PackageSignatureChecker _electronicSignatures;
        private bool _isPackageSigned;
        private string _approvalStatus;

        private readonly RelayCommand _signCommand;
        private readonly RelayCommand _launchQuiPECommand;
        private readonly RelayCommand _launchCommand;
        private readonly RelayCommand _launchWithOptionsCommand;

        public LocalProtocolPreviewViewModel(IDependencyContainer container, string assayProtocolFilePath) : base(container)
        {
            // The command evaluates CanSignPackage when the view asks whether it can execute, so
            // the security setting is read at that moment rather than fixed here.
            _signCommand = new RelayCommand(SignPackage, CanSignPackage);
            _launchQuiPECommand = new RelayCommand(LaunchQuiPE);
            _launchCommand = new RelayCommand(LaunchAssay);
            _launchWithOptionsCommand = new RelayCommand(LaunchAssayWithOptions);
            // This is set before the package is read, so a file that turns out not to be a
            // protocol stays launchable while IsValid remains false.
            IsLaunchable = true;
            _assayProtocolFilePath = assayProtocolFilePath;
            // The checker is bound to the same path and must exist before the sandbox is opened,
            // because ValidatePackage is called inside the using block.
            _electronicSignatures = new PackageSignatureChecker(container, assayProtocolFilePath);

            // The sandbox is disposed when the block ends, including on the early return, so
            // everything the preview needs must be copied out inside it.
            using (var sandbox = PackageFactory.Create(assayProtocolFilePath))
            {
                var protocol = sandbox.Package as NormeRex.PlugIns.Packages.IAssayPackageProtocol;

                if (protocol == null)
                {
                    // A package that is not a protocol leaves DisplayName, logo, description and
                    // signature state unset and IsValid false.
                    return;
                }

                DisplayName = GetAssayProtocolName(protocol);
                VideoDesktop = GetAssayVideoDesktopLink(protocol);
                InitLogo(GetAssayLogoImage(protocol));
                _description = GetAssayProtocolOverview(protocol);
                _pdfLink = GetPdfLink(protocol);
                ProtocolReferences = GetAssayProtocolResourceReferences(protocol);

                // Validation reuses the already open sandbox instead of reopening the file.
                UpdateApprovalStatus(_electronicSignatures.ValidatePackage(sandbox));

                // Set last, so only a protocol whose display data was fully read is marked valid.
                IsValid = true;
            }
        }

        /// <summary>
        /// These three properties read settings on every access and raise no change notification,
        /// so a view sees a new value only when it reads them again.
        /// </summary>
        public bool IsProtocolOptionsAvailable => Settings.LaunchProtocolWithOptions;

        public bool IsQuiPEAvailable => Settings.ShowProtocolEditor;

        public bool UseElectronicSignatures => Security.UseElectronicSignatures;

        public bool IsPackageSigned
        {
            get => _isPackageSigned;
            private set
            {
                // The equality check avoids raising PropertyChanged when the value does not
                // change.
                if (_isPackageSigned == value)
                {
                    return;
                }
                _isPackageSigned = value;
                RaisePropertyChanged(() => IsPackageSigned);
            }
        }

        public string ApprovalStatus
        {
            get => _approvalStatus;
            private set
            {
                if (_approvalStatus == value)
                {
                    return;
                }
                _approvalStatus = value;
                RaisePropertyChanged(() => ApprovalStatus);
            }
        }

        public RelayCommand SignCommand => _signCommand;
        
        public RelayCommand LaunchQuiPECommand => _launchQuiPECommand;

        public RelayCommand LaunchCommand => _launchCommand;

        public RelayCommand LaunchWithOptionsCommand => _launchWithOptionsCommand;

        private void UpdateApprovalStatus(PackageSignatureChecker.ValidationResult packageSignatureStatus)
        {
            // Signed means the feature is enabled and the state is Valid. For example, with the
            // feature enabled and any other state, the result is false, and the early return
            // leaves ApprovalStatus with whatever text it held before.
            IsPackageSigned = UseElectronicSignatures && packageSignatureStatus.State == SignaturesState.Valid;
            if (!IsPackageSigned)
            {
                return;
            }

            ApprovalStatus = _electronicSignatures.BuildSignatureSummary(packageSignatureStatus);
        }

        /// <summary>
        /// Reads the security setting directly, the same source as UseElectronicSignatures.
        /// </summary>
        private bool CanSignPackage() => Security.UseElectronicSignatures;

        private void SignPackage()
        {
            // Repeats the CanExecute test because the method can be reached without the command
            // asking first.
            if (!CanSignPackage())
            {
                return;
            }

            // The refresh runs before PackageSignatureStatus is read, so UpdateApprovalStatus
            // works with the status from this refresh.
            _electronicSignatures.RefreshSignatureStatus();
            UpdateApprovalStatus(_electronicSignatures.PackageSignatureStatus);
        }

        /// <summary>
        /// The editor skips both the permission check and the approval check
        /// that Launch applies.
        /// </summary>
        private void LaunchQuiPE() => PackageEditors.OpenProtocolEditor(_assayProtocolFilePath);
      
        public override void Launch()
        {
            if (!CanLaunchProtocol())
            {
                return;
            }

            // Reached only after both the permission check and the approval check pass.
            PackageEditors.LaunchAssayPackage(_assayProtocolFilePath);
        }

        /// <summary>
        /// The permission check runs first, then approval. A failure at either step returns false,
        /// silently, so that nothing is started.
        /// </summary>
        private bool CanLaunchProtocol() =>
            Security.CanPerformOperation(Operations.LaunchProtocol) &&
            ElectronicSignatures.ValidateProtocolApproval(_assayProtocolFilePath, true);

        /// <summary>
        /// Adapts the override to the parameterless action RelayCommand expects.
        /// </summary>
        private void LaunchAssay() => Launch();

        private void LaunchAssayWithOptions()
        {
            if (!CanLaunchProtocol())
            {
                return;
            }

            // Uses the same guard as Launch, but opens the launcher instead of starting the
            // package.
            PackageEditors.OpenLauncher(_assayProtocolFilePath);
        }

    }
}
