/*
 * Checks the conditions for the security setup wizard and then launches it. Run goes through its
 * checks in a fixed order and returns at the first one that fails: the single-instance mutex,
 * Windows administrator rights, the general license, command-line handling, and then the
 * EnhancedSecurity license feature. Only after all of them does it show the wizard window modally.
 * If any command-line argument is present, the run ends once CommandLineConfigurator has looked
 * for "/disable", so no window is shown in that case. The mutex taken for the single-instance
 * check is kept until Dispose.
 */
using System;
using System.Linq;
using System.Windows;

using NormeRex.Common;
using NormeRex.Desktop.Shared;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Common;

//// ReSharper disable once CheckNamespace
namespace SecuritySetup
{
    internal class SetupWizardLauncher : IDisposable
    {
        #region Fields

        /// <summary>
        /// Filled by SingleProcessInstance.Validate through ref and held for the launcher's
        /// lifetime, so the single-instance hold lasts until Dispose.
        /// </summary>
        private System.Threading.Mutex? mutex;

        private readonly ISecurityLicenseValidation licenseValidation;
        private readonly ILicenseValidator licenseValidator;

        #endregion Fields

        public SetupWizardLauncher(
            CommandLineConfigurator commandLineConfigurator,
            SetupWindowFactory wizardBuilder,
            ILog log,
            ILicenseValidator licenseValidator,
            ISecurityLicenseValidation licenseValidation)
        {
            this.CommandLineConfigurator = commandLineConfigurator ?? throw new ArgumentNullException(nameof(commandLineConfigurator));
            this.WizardBuilder = wizardBuilder ?? throw new ArgumentNullException(nameof(wizardBuilder));
            this.Log = log ?? throw new ArgumentNullException(nameof(log));
            this.licenseValidator = licenseValidator ?? throw new ArgumentNullException(nameof(licenseValidator));
            this.licenseValidation = licenseValidation ?? throw new ArgumentNullException(nameof(licenseValidation));
        }

        #region Private Properties

        private ISecurityLicenseValidation LicenseValidation => this.licenseValidation;

        private ILicenseValidator LicenseValidator => this.licenseValidator;

        private CommandLineConfigurator CommandLineConfigurator { get; }

        private SetupWindowFactory WizardBuilder { get; }

        private ILog Log { get; }

        #endregion Private Properties

        #region Public Methods

        /// <summary>
        /// Runs this instance.
        /// </summary>
        public void Run(string[] args)
        {
            if (!SingleProcessInstance.Validate(ref this.mutex))
            {
                return;
            }

            if (!this.ValidateElevated())
            {
                return;
            }

            this.Log.Debug("Validating license.");

            if (!this.LicenseValidator.ValidateWithMessages())
            {
                return;
            }

            // Any non-empty args ends the run here, even when no argument is "/disable". For
            // example, an unrecognised switch still exits without opening a window.
            if (this.CanProcessCommandLineArgs(args))
            {
                return;
            }

            // Reached only when no arguments were given, so the feature check applies just to
            // interactive launches.
            if (!this.ValidateLicense())
            {
                return;
            }

            var wizard = this.WizardBuilder.CreateWindow();
            // ShowDialog blocks until the wizard closes, so Run returns only after the user is
            // done with it.
            wizard.ShowDialog();
        }

        #endregion Public Methods

        #region Implementation

        /// <summary>
        /// Validates that the current user is an administrator.
        /// </summary>
        /// <returns></returns>
        private bool ValidateElevated()
        {
            // Administrators pass without any message. Anyone else sees a blocking message box,
            // and Run then stops.
            if (this.IsWindowsAdministrator())
            {
                return true;
            }

            var result = MessageBox.Show("The Security Setup Wizard tool is protected and cannot be accessed without specific permission.", "Enhanced Security", MessageBoxButton.OK, MessageBoxImage.Hand);
            return false;
        }

        /// <summary>
        /// Validates that the current user is an administrator.
        /// </summary>
        /// <returns></returns>
        private bool IsWindowsAdministrator()
        {
            this.Log.Debug("ValidateElevated call.");

            this.Log.Debug("Using WinIdentity information (elevated or split tokens).");

            return WinIdentity.IsWinAdmin();
        }

        private bool CanProcessCommandLineArgs(string[] args)
        {
            if (!args.Any())
            {
                return false;
            }

            this.Log.Debug($"Processing command line arguments: '{string.Join(" ", args)}'.");

            this.CommandLineConfigurator.DisableIfRequested(args);

            return true;
        }

        private bool ValidateLicense()
        {
            if (!this.LicenseValidator.HasFeature(Features.EnhancedSecurity))
            {
                // The missing feature is reported through LicenseValidation before Run stops, so
                // the user is told why no wizard appears.
                this.LicenseValidation.NotifyEnhancedSecurityNotLicensed();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            // The mutex may still be null if Run was never called, hence the null-conditional
            // call.
            this.mutex?.Dispose();
        }

        #endregion Implementation
    }
}
