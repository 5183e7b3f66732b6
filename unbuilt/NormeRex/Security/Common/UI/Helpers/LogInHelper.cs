/*
 * Shows the log-in window from static calls and blocks until it closes, then returns the result
 * its view model holds. Both public entry points build a UserIdentity and share one routine, which
 * queues the window's display and pumps a nested dispatcher frame until the Closed event ends it.
 * DisplayError shows a separate error message box.
 */
using System.Windows;
using NormeRex.Desktop.Dialogs;
using System.Windows.Threading;

namespace NormeRex.Security.Common.UI.Helpers
{
    public static class LogInHelper
    {
        public static AuthenticationResult DisplayAuthenticationDialog(
            AuthenticationValidator validator, string domain=".", string message=null)
        {
            // The identity starts without a user name, unlike the suspended-session entry, which
            // keeps the one given.
            var identity = new UserIdentity(null, domain);
            return DisplayDialog(validator, identity, message);
        }

        public static AuthenticationResult DisplaySuspendedSessionDialog(AuthenticationValidator validator,
            string identity, string domain = ".", string message = null)
        {
            // The identity uses the domain passed by the caller.
            return DisplayDialog(validator, new UserIdentity(identity, domain), message);
        }

        private static AuthenticationResult DisplayDialog(AuthenticationValidator validator, UserIdentity identity, string message)
        {
            var viewModel = new LogInViewModel(validator, identity, message);
            var authView = new LogInView(viewModel);
            var frame = new DispatcherFrame();
            // Clearing Continue on close is what lets PushFrame return; without this handler the
            // call would not come back.
            authView.Closed += (s, e) => frame.Continue = false;

            var task = authView.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                authView.Topmost = true;
                authView.Show();
                // Setting Topmost around Activate brings the window in front without leaving it
                // pinned above others.
                var activated = authView.Activate();
                authView.Topmost = false;
            }), System.Windows.Threading.DispatcherPriority.Send);

            // Runs the dispatcher's message loop here, so the window stays responsive while this
            // call waits for it to close.
            Dispatcher.PushFrame(frame);
            // Read only after the frame exits, so it reflects what the view model set while the
            // window was open.
            return viewModel.AuthenticationResult;
        }

        public static void DisplayError(string errorMessage, string title = "Log In")
        {
            var result = MessageBox.Show(errorMessage,
                string.Format("{0}", title),
                MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public const string LoginTitle = "Log In";
        public const string SessionSuspendedLoginTitle = "Resume";
    }

		
}
