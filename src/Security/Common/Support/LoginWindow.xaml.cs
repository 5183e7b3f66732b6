using System;
using System.Windows;
using System.Windows.Input;

namespace Security.Common.Support
{
    /// <summary>
    /// Login window.
    /// </summary>
    internal partial class LoginWindow : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoginWindow"/> class.
        /// </summary>
        /// <param name="context">The context context of login.</param>
        /// <exception cref="ArgumentNullException">Thrown if context is null.</exception>
        public LoginWindow(AuthenticationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // DataContext is set before InitializeComponent so bindings resolve against the
            // context from the first load.
            this.DataContext = context;
            // The window subscribes to the context's close request and unsubscribes itself in the
            // handler, so the context does not keep a closed window alive.
            context.Completed += this.OnCloseRequested;
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets the view model.
        /// </summary>
        public AuthenticationContext Context
        {
            get
            {
                return this.DataContext as AuthenticationContext;
            }
        }

        private void OnCloseRequested()
        {
            this.Context.Completed -= this.OnCloseRequested;
            this.Close();
        }

        /// <summary>
        /// Handles window activated event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // Runs on every activation: a resume dialog focuses the password box because the user
            // is already known, otherwise the username box gets focus.
            if (this.Context.IsResumeDialog)
            {
                FocusManager.SetFocusedElement(this, this.passwordBox);
            }
            else
            {
                FocusManager.SetFocusedElement(this, this.usernameBox);
            }
        }
    }
}
