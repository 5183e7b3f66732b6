/*
 * Builds the final wizard step that shows an outcome message after activation, registration or
 * deactivation. Static factories compose the message text, and the detailed and deactivated
 * factories add a line from the shared activation-count helper. A step built with only a message
 * is flagged as last and has no continue command. The three-argument constructor chains to that
 * one, then clears the last flag and adds a command that raises navigation to the step it was
 * given.
 */
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Licensing.Common;
using NormeRex.PlugIns.Logging;
using NormeRex.Desktop.Licensing.UI.ViewModels;

namespace Activation.Wizard
{
    internal class ActivationResultViewModel : WizardStepViewModelBase
    {
        /// <summary>
        /// Target of the continue command; stays null when the two-argument constructor is used.
        /// </summary>
        private readonly WizardStepViewModelBase _continueCommandViewModel;

        private const string DefaultSuccessMessage = "You have successfully activated the application.";

        public ActivationResultViewModel(ILog log, string message)
            : base(log)
        {
            // The chained constructor overrides this with false, so only steps built from a
            // message alone are final.
            this.IsLast = true;

            this.Message = message;
        }

        public ActivationResultViewModel(ILog log, string message, WizardStepViewModelBase continueCommandViewModel)
            : this(log, message)
        {
            this._continueCommandViewModel = continueCommandViewModel;

            this.IsLast = false;
            // Created only in this constructor, so ContinueCommand is null on every step the
            // factories build.
            this.ContinueCommand = new RelayCommand(this.ContinueCommandExecute, false);
        }

        #region Properties

        private string _message;
        public string Message
        {
            get { return this._message; }
            private set { this._message = value; }
        }

        private bool _isLast;
        public bool IsLast
        {
            get { return this._isLast; }
            private set { this._isLast = value; }
        }

        private RelayCommand _continueCommand;
        public RelayCommand ContinueCommand
        {
            get { return this._continueCommand; }
            private set { this._continueCommand = value; }
        }
        
        #endregion

        #region Methods

        public static ActivationResultViewModel CreateWithDetails(ILog log, SerialStatus activationStatus, LicenseDetails licenseDetails)
        {
            // Lines are joined with CRLF: the success sentence first, then the activation-count
            // text if any, then the support sentence if it applies.
            var message = DefaultSuccessMessage;
            var activationErrorMessage = GetActivationErrorMessageFromSerialStatus(activationStatus);

            if (!string.IsNullOrEmpty(activationErrorMessage))
            {
                message = message + "\r\n" + activationErrorMessage;
            }

            // The support notice is added only when a support end date exists and the license has
            // neither an expiration date nor a usage-day limit.
            if (licenseDetails.SupportEndDate.HasValue && !licenseDetails.ExpirationDate.HasValue && !licenseDetails.UsageDays.HasValue)
            {
                message = message + "\r\nThis license includes free technical support and product upgrades until "
                    + licenseDetails.SupportEndDate.Value.ToShortDateString() + ". (Note the software will continue to operate after this period.).";
            }

            return new ActivationResultViewModel(log, message);
        }

        public static ActivationResultViewModel Create(ILog log)
        {
            return new ActivationResultViewModel(log, DefaultSuccessMessage);
        }

        /// <summary>
        /// Returns a count line for a status allowing more than one activation, a warning when the
        /// status is null, and otherwise an empty string, which CreateWithDetails treats as nothing
        /// to add.
        /// </summary>
        private static string GetActivationErrorMessageFromSerialStatus(SerialStatus activationStatus)
        {
            var activationsLeftMessage = "";
            if (activationStatus != null)
            {
                if (activationStatus.MaxActivations > 1)
                {
                    // For example, MaxActivations 3 and ActivationsUsed 1 give 2 left and the text
                    // "on 2 further machines"; with exactly 1 left the plural "s" is dropped.
                    var activationsLeft = activationStatus.MaxActivations - activationStatus.ActivationsUsed;

                    var plural = (activationsLeft > 1) ? "s" : "";

                    activationsLeftMessage = string.Format("(This license allows you to install the software on {0} further machine{1}.)", activationsLeft, plural);
                }
            }
            else
            {
                activationsLeftMessage = "Warning: Could not retrieve your current activation status. Please contact your administrator.";
            }

            return activationsLeftMessage;
        }

        public static WizardStepViewModelBase CreateRegistered(ILog log)
        {
            return new ActivationResultViewModel(log, "You have successfully registered your application.");
        }

        public static ActivationResultViewModel CreateDeactivated(ILog log, string destinationEmailAddress, SerialStatus activationStatus)
        {
            var activationsLeftMessage = GetActivationErrorMessageFromSerialStatus(activationStatus);

            // The activation-count text forms the last line, which is empty when the helper
            // returns an empty string.
            var message =
                $"Your license is now deactivated on this computer and can be transferred to another system.\r\n" +
                    $"Your product serial code has been sent to {destinationEmailAddress}." + "\r\n" +
                    $"{activationsLeftMessage}";

            return new ActivationResultViewModel(log, message);
        }

        private void ContinueCommandExecute()
        {
            // With no target step, executing the command does nothing.
            if (this._continueCommandViewModel != null)
            {
                base.RaiseNavigatingTo(this._continueCommandViewModel);
            }
        }

        #endregion
    }
}
