using System;
using global::System.Windows;
using global::System.Windows.Controls;

namespace App.Archiving
{
    ///<summary>
    ///ChangePasswordWindow
    ///</summary>
    partial class ChangePasswordWindow : NormeRex.Desktop.Controls.MonitoredWindow
    {
        readonly ChangePasswordViewModel viewModel;
        /// <summary>
        /// Initializes a new instance of the ChangePasswordWindow class with a view model instance.
        /// </summary>
        /// <param name="viewModel">
        /// The change password dialog view model.
        /// </param>
        public ChangePasswordWindow ( ChangePasswordViewModel viewModel )
        {
            ChangePasswordViewModel checkedViewModel=viewModel;
            
if ( viewModel==null )
            {
                throw new ArgumentNullException ( "viewModel" );
}
            this.viewModel=checkedViewModel;
            // DataContext is set before InitializeComponent so bindings see the view model as the
            // XAML loads.
            DataContext=viewModel;
            InitializeComponent ( );
            // Non-mandatory changes keep the XAML defaults: Cancel visible and the mandatory
            // notice collapsed.
            if ( !viewModel . IsMandatory )
            {
                return;
}
            
// Hidden rather than Collapsed keeps the button's space, so the OK button stays in place.
CancelButton . Visibility=global :: System . Windows . Visibility . Hidden;
            
MandatoryTextBlock . Visibility=global :: System . Windows . Visibility . Visible;
        }
        /// <summary>
        /// Gets the view model (C# property).
        /// </summary>
        ChangePasswordViewModel ViewModel
        {
            get
            {
                return viewModel;
            }
        }
        void OnOKButtonClick ( object sender, RoutedEventArgs e )
        {
            // Validation runs before the password is sent; any non-null message blocks the change.
            string message=GetValidationMessage ( );
            
if ( message==null )
            {
            try
            {
                // Failures from the user management plug-in are shown in the window instead of
                // closing it, so the user can retry.
                ViewModel . ChangePassword ( CurrentPasswordBox . Password, 
                                                                NewPasswordBox . Password );
                
// Reached only when the change did not throw, which closes the dialog as accepted.
DialogResult=true;
            }
            catch ( Exception ex )
            {
                ErrorTextBlock . Text=ex . Message;
                ErrorTextBlock . Visibility=global :: System . Windows . Visibility . Visible;
}
} else
            {
                ErrorTextBlock . Text=message;
                ErrorTextBlock . Visibility=global :: System . Windows . Visibility . Visible;
            }
        }
        /// <summary>
        /// Analyzes the password (both current and new) and returns a warning message.
        /// </summary>
        /// <returns>
        /// Null if no messages were entered; an error / warning string otherwise (note 
        /// this never returns an empty or whitespace string).
        /// </returns>
        string GetValidationMessage ( )
        {
            // Runs first so the mismatch border is updated on every OK click, even when another
            // message ends up shown.
            string message=CheckConfirmation ( );
            string currentPasswordMessage=CheckCurrentPassword ( );

            // Strength is only checked when the current password check passes; the confirmation
            // message is kept as the fallback.
            if ( currentPasswordMessage==null )
            {
        currentPasswordMessage=CheckPasswordStrength ( )??
                message;
}
            message=currentPasswordMessage;

            // A message from CheckNewPassword takes precedence over all earlier messages.
            message=CheckNewPassword ( )??message;
            return message;
        }
        string CheckNewPassword ( )
        {
            bool passwordValidation=ViewModel.PasswordValidation;
            return null;
        }
        string CheckCurrentPassword ( )
        {
            bool passwordValidation=ViewModel.PasswordValidation;
            return null;
        }
        string CheckPasswordStrength ( )
        {
            bool passwordValidation=ViewModel.PasswordValidation;
            return null;
        }
        /// <summary>
        /// Analyzes whether the new password and confirmation password are the same.
        /// </summary>
        /// <returns>
        /// Null if the passwords are the same; a string with an error or warning message 
        /// if they are not (note that such a message will never be whitespace or empty).
        /// </returns>
        string CheckConfirmation ( )
        {
            bool passwordsMatch=StringEqualityChecker.AreEqual ( 
NewPasswordBox . Password,
                                                  ConfirmPasswordBox . Password);
            
// The red border sits behind the confirm box and shows only while the two new passwords differ.
MismatchBorder . Visibility=
                passwordsMatch?Visibility . Hidden : Visibility . Visible;

            return  passwordsMatch?null : 
                                                        "Your new password and confirmation do not match";
        }
        void OnCancelButtonClick ( object sender, RoutedEventArgs e )
        {
            DialogResult=false;
        }
        void PasswordBox_OnPasswordChanged ( object sender, RoutedEventArgs e )
        {
            // Any edit to one of the password boxes hides the previous error, since it may no
            // longer apply.
            ErrorTextBlock.Visibility=Visibility.Collapsed;
        }
}
}
