using System;

namespace NormeRex.Security.Common
{
    //
    // set of methods used in authentication
    //
    public interface IAuthenticationDialog
    {
        // error messages
        void DisplayError(string errorMessage, string title);
        /// <summary>
        /// Overload without a title for callers that take the dialog's default caption.
        /// </summary>
        void DisplayError(string errorMessage);

        // it uses auth dialog configuration, as well
        void DisplayAuthenticationDialog(AuthenticationValidator validator, AuthenticationDialogConfig config);
        /// <summary>
        /// Lets callers avoid opening a second dialog while one is shown.
        /// </summary>
        bool IsDialogDisplayed { get; }

        // currently certain authentication dialog we are dealing with
        void ShowCurrentAuthenticationDialog();

        /// <summary>
        /// Raised with the outcome once the user finishes the dialog.
        /// </summary>
        event EventHandler<AuthenticationResult> AuthenticationCompleted;
    }
}
