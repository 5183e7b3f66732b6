/*
 * Checks the electronic signatures stored with an assay package file and produces a result object
 * and a readable summary. The constructor resolves its services from the container and uses the
 * path's extension to decide whether the package is a protocol or a results package. That choice
 * later selects which package interface supplies the signatures file path. RefreshSignatureStatus
 * runs the approval check, reports any exception from it through the log and a message box, then
 * opens the package in a sandbox, validates its signatures file and stores the result in
 * PackageSignatureStatus. BuildSignatureSummary turns such a result into display text.
 */
using System;
using System.Linq;
using System.Windows;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Signatures;
using NormeRex.Security.Data.Models;
using NormeRex.Desktop.Security;

namespace App.PackageSignatures
{
    /// <summary>
    /// Validates the electronic signatures on an assay package.
    /// Use <see cref="PackageSignatureStatus"/> to check results.
    /// </summary>
    internal partial class PackageSignatureChecker
    {
        private readonly string packagePath;
        /// <summary>
        /// True when the path ends with ".assay-protocol" in any letter case; a path with any other
        /// extension is handled as a results package.
        /// </summary>
        private readonly bool isProtocolPackage;

        private readonly IDependencyContainer container;
        private readonly IElectronicSignatures electronicSignatures;
        private readonly IProtectedFileOperations fileOperations;
        private readonly IMessageBoxManager messageBoxManager;
        private readonly INotificationService notificationService;
        private readonly ISandboxPackageFactory packageFactory;
        private readonly IFileStorage fileStorage;
        private readonly ILog log;
        
        /// <summary>
        /// Stays null until RefreshSignatureStatus finishes validating; ValidatePackage never sets
        /// it.
        /// </summary>
        private ValidationResult packageSignatureStatus;

        /// <summary>
        /// Throws ArgumentNullException for a null container or path. The container is checked
        /// first, so the services are already resolved when a null path is rejected.
        /// </summary>
        public PackageSignatureChecker(IDependencyContainer container, string packagePath)
        {
            this.container = container ?? throw new ArgumentNullException(nameof(container));
            this.electronicSignatures = Container.Resolve<IElectronicSignatures>();
            this.fileOperations = Container.Resolve<IProtectedFileOperations>();
            this.messageBoxManager = Container.Resolve<IMessageBoxManager>();
            this.notificationService = Container.Resolve<INotificationService>();
            this.packageFactory = Container.Resolve<ISandboxPackageFactory>();
            this.fileStorage = Container.Resolve<IFileStorage>();
            this.log = Container.Resolve<ILog>();
            this.packagePath = packagePath ?? throw new ArgumentNullException(nameof(packagePath));
            this.isProtocolPackage = packagePath.EndsWith(".assay-protocol", StringComparison.OrdinalIgnoreCase);
        }

        private IDependencyContainer Container
        {
            get { return container; }
        }

        private IElectronicSignatures ElectronicSignatures
        {
            get { return electronicSignatures; }
        }

        private IProtectedFileOperations FileOperations
        {
            get { return fileOperations; }
        }

        private IMessageBoxManager MessageBoxManager
        {
            get { return messageBoxManager; }
        }

        private INotificationService PopupNotificationService
        {
            get { return notificationService; }
        }

        private ISandboxPackageFactory PackageFactory
        {
            get { return packageFactory; }
        }

        private IFileStorage FileStorage
        {
            get { return fileStorage; }
        }

        /// <summary>
        /// The application's log.
        /// </summary>
        private ILog Log
        {
            get { return log; }
        }

        /// <summary>
        /// Gets the validation result for the electronic signatures on the package.
        /// </summary>
        public ValidationResult PackageSignatureStatus
        {
            get { return packageSignatureStatus; }
            private set { packageSignatureStatus = value; }
        }

        

        /// <summary>
        /// Casts the sandboxed package's content to the interface for the kind fixed in the
        /// constructor. A protocol-named file whose content is not a protocol package, or the
        /// reverse, throws InvalidOperationException instead of returning a path.
        /// </summary>
        private string GetSignaturesFilePath(ISandboxPackage package)
        {
            if (isProtocolPackage)
            {
                // protocol package
                var assayPackage = package.Package as IAssayPackageProtocol;
                if (assayPackage == null)
                    throw new InvalidOperationException("The package file is invalid.");
                
                return assayPackage.ElectronicSignaturesFilePath;
            }
            else
            {
                // results package
                var assayPackage = package.Package as IAssayPackageResults;
                if (assayPackage == null)
                    throw new InvalidOperationException("The package file is invalid.");
                
                return assayPackage.ElectronicSignaturesFilePath;
            }
        }

        /// <summary>
        /// Validates the signatures of the package and stores the result in
        /// <see cref="PackageSignatureStatus"/>. A failure of the preceding check
        /// is logged and shown to the user.
        /// </summary>
        public void RefreshSignatureStatus()
        {
            // An exception from the approval check is caught here so the signature status is still
            // refreshed afterwards; the user sees the exception's message in a dialog before
            // validation runs.
            try
            {
                CheckPackageRequiresApproval();
            }
            catch (Exception ex)
            {
                Log.Error("\"" + packagePath + "\" was not modified.", ex);

                ShowPackageNotModifiedDialog(ex.Message);
            }

            // The sandbox package is disposed once the path is read and validated. Exceptions from
            // opening the package or reading its path propagate and leave the previous status
            // unchanged.
            using (var package = PackageFactory.Create(packagePath))
            {
                var signatures = GetSignaturesFilePath(package);
                PackageSignatureStatus = ValidateSignaturesFile(signatures);
            }
        }

        /// <summary>
        /// Validates a package the caller has already opened and still owns, without changing
        /// PackageSignatureStatus or showing any dialog.
        /// </summary>
        public ValidationResult ValidatePackage(ISandboxPackage package)
        {
            return ValidateSignaturesFile(GetSignaturesFilePath(package));
        }

        /// <summary>
        /// The overall state and the list of valid signatures come from two separate calls on the
        /// same path; ValidationResult rejects a null signature array.
        /// </summary>
        private ValidationResult ValidateSignaturesFile(string signaturesPath)
        {
            var state = ElectronicSignatures.ValidateSignatures(signaturesPath);
            var signatures = ElectronicSignatures.GetAllValidSignatures(signaturesPath);
            return new ValidationResult(state, signatures);
        }

        /// <summary>
        /// Builds one line per signature, each as "- reason by signer (timestamp)", with the
        /// timestamp in the current culture's full date/time pattern.
        /// </summary>
        public string BuildSignatureSummary(ValidationResult status)
        {
            var electronicSignatureDefinitions = ElectronicSignatures.GetElectronicSignatureDefinitions();
            var securityManager = Container.Resolve<ISecurityManagerClient>();

            var str = string.Join(Environment.NewLine,
                status.Signatures.Select(signature =>
                {
                    var reason = electronicSignatureDefinitions.Reason
                        .FirstOrDefault(r => r.Id == signature.ReasonId);
                    // A reason id with no matching definition gives an empty reason text instead
                    // of an error.
                    var reasonText = reason == null ? "" : reason.Result;

                    // The stored date string is parsed with the current culture; a string that
                    // does not parse throws FormatException and aborts the whole summary.
                    var timestamp = DateTime.Parse(signature.DateTime);

                    // use the most recent user name, if we can match the user id
                    var userSettings = securityManager.GetUserSettings(signature.UserId);
                    var currentName = userSettings == null ? "" : userSettings.UserName;
                    var signersName = signature.UserName;

                    // The current name is added only when it is known and differs ignoring case:
                    // signer "user1" now named "USER1" stays "user1", while "user1" now named
                    // "user2" becomes "user1 (now user2)".
                    if (!String.IsNullOrEmpty(currentName))
                    {
                        if (!String.Equals(currentName, signersName, StringComparison.OrdinalIgnoreCase))
                            signersName = signersName + " (now " + currentName + ")";
                    }

                    return string.Format("- {0} by {1} ({2:F})", reasonText, signersName, timestamp);
                }));

            const string head = "This file has been electronically signed";
            // No signatures gives an empty joined string, which is reported as all signatures
            // being revoked; otherwise the lines follow a colon and a line break.
            var tail = !String.IsNullOrEmpty(str)
                ? ":" + Environment.NewLine + str
                : " (all signatures are revoked).";
            return head + tail;
        }

        /// <summary>
        /// Maps the package kind decided in the constructor to a display label.
        /// </summary>
        private string GetPackageTypeName()
        {
            if (!isProtocolPackage)
                return "Results";
            
            return "Protocol";
        }
    
        private void ShowPackageNotModifiedDialog(string message)
        {
            var result = MessageBoxManager.Show(message, "Package not Modified",
                MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Pairs the overall signatures state with the signatures reported as valid; the array is
        /// stored as passed, and null is rejected.
        /// </summary>
        internal class ValidationResult
        {
            private readonly SignaturesState state;
            private readonly SignsSign[] signatures;

            public ValidationResult(SignaturesState state, SignsSign[] signatures)
            {
                this.state = state;
                this.signatures = signatures ?? throw new ArgumentNullException(nameof(signatures));
            }

            public SignaturesState State
            {
                get { return state; }
            }

            public SignsSign[] Signatures
            {
                get { return signatures; }
            }
        }
    }
}
