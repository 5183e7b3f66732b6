/*
 * Last wizard page, which shows a result message. Static factories compose the text for
 * activation, registration and deactivation, and append the activation counts built by
 * BuildSerialStatusMessage. The one-argument constructor marks the page as last and leaves
 * ContinueCommand null. The two-argument constructor holds a follow-up step that ContinueCommand
 * navigates to.
 */
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Licensing.Common;

namespace NormeRex.Desktop.Licensing.UI.ViewModels
{
    internal class FinishStepViewModel : WizardStepViewModelBase
    {
        private const string DefaultActivationMessage = "You have successfully activated the application.";

        private readonly WizardStepViewModelBase _nextStep;

        public string Message { get; private set; }

        public bool IsLast { get; private set; }

        public RelayCommand ContinueCommand { get; private set; }

        public static FinishStepViewModel SuccessfulActivation(SerialStatus status)
        {
            string basicMessage = DefaultActivationMessage;
            string statusMessage = BuildSerialStatusMessage(status);

            // The status line is appended only when it is non-empty, so a license with one
            // activation or fewer gets just the default sentence.
            if (!string.IsNullOrEmpty(statusMessage))
            {
                basicMessage += "\r\n" + statusMessage;
            }

            return new FinishStepViewModel(basicMessage);
        }

        public static FinishStepViewModel SuccessfulActivation()
        {
            return new FinishStepViewModel(DefaultActivationMessage);
        }

        /// <summary>
        /// Returns the warning text for a null status, a remaining-installs sentence when
        /// MaxActivations is above 1, and an empty string otherwise. Example: MaxActivations 3 and
        /// ActivationsUsed 1 give left 2 and "...on 2 further machines.)"; left 1 gives "machine.)"
        /// instead.
        /// </summary>
        private static string BuildSerialStatusMessage(SerialStatus status)
        {
            string statusMessage = "";

            if (status != null)
            {
                if (status.MaxActivations > 1)
                {
                    int left = status.MaxActivations - status.ActivationsUsed;
                    statusMessage = string.Format(
                        "(This license allows you to install the software on {0} further ",
                        left);

                    if (left == 1)
                    {
                        statusMessage += "machine.)";
                    }
                    else
                    {
                        statusMessage += "machines.)";
                    }
                }
            }
            else
            {
                statusMessage =
                    "Warning: Could not retrieve your current activation status. Please contact your administrator.";
            }

            return statusMessage;
        }

        /// <summary>
        /// Although this is a property, each read builds a new FinishStepViewModel.
        /// </summary>
        public static WizardStepViewModelBase SuccessfulRegistration
        {
            get
            {
                return new FinishStepViewModel("You have successfully registered your application.");
            }
        }

        public static FinishStepViewModel SuccessfulDeactivation(string email, SerialStatus status)
        {
            string statusMessage = BuildSerialStatusMessage(status);
            // The status line always follows a line break, even when it is empty.
            string message = string.Format(
                "Your license is now deactivated on this computer and can be transferred to another system.\r\nYour product serial code has been sent to {0}.\r\n{1}",
                email, statusMessage);
            return new FinishStepViewModel(message);
        }

        public FinishStepViewModel(string message)
        {
            Message = message;
            IsLast = true;
        }

        public FinishStepViewModel(string message, WizardStepViewModelBase nextStep)
        {
            _nextStep = nextStep;
            Message = message;
            IsLast = false;
            ContinueCommand = new RelayCommand(ContinueCommandExecute);
        }

        /// <summary>
        /// Only the two-argument constructor wires this up; the null check keeps an explicit null
        /// next step from being navigated to.
        /// </summary>
        private void ContinueCommandExecute()
        {
            if (_nextStep != null)
            {
                RaiseNavigatingTo(_nextStep);
            }
        }
    }
}
