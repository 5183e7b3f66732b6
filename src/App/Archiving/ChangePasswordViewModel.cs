using System;
using global::System.Collections.Generic;
using NormeRex.PlugIns;
using NormeRex.Security.SecurityManagement;
using NormeRex.Security.Data.Interfaces;

namespace App.Archiving
{
    /// <summary>
    /// The change password dialog view model class.
    /// </summary>
    internal class ChangePasswordViewModel :GalaSoft.MvvmLight.ViewModelBase
    {
        readonly IDependencyContainer container;
        readonly CurrentUser currentUser;
        readonly IUserManagement userManagement;
        readonly bool isMandatory;
        /// <summary>
        /// Initializes a new instance of the ChangePasswordViewModel class.
        /// </summary>
        /// <param name="container">
        /// Reference to the container.
        /// </param>
        public ChangePasswordViewModel ( IDependencyContainer container)
        {
            // The argument is held before the null check so the field is only assigned once the
            // check has passed.
            IDependencyContainer checkedContainer=container;
            
if ( container==null )
            {
                throw new ArgumentNullException ( "container" );
}
            this.container=checkedContainer;

            // The current user, user management plug-in and policy are all resolved once here, so
            // the view model reflects the state at construction.
            currentUser=Container . Resolve 
                                                < CurrentUser > ( );

            userManagement=Container.Resolve < IUserManagement > ( );

            // Only the flag is kept, not the policy object.
            isMandatory=container.Resolve
                                        < PasswordPolicy > ( ) .IsMandatory;
        }
        /// <summary>
        /// Gets a reference to a container.
        /// </summary>
        IDependencyContainer Container
        {
            get
            {
                return container;
            }
        }
        /// <summary>
        /// Gets a reference to the current user.
        /// </summary>
        CurrentUser CurrentUser
        {
            get
            {
                return currentUser;
            }
        }
        /// <summary>
        /// Gets a reference to the user management plug-in.
        /// </summary>
        IUserManagement UserManagement
        {
            get
            {
                return userManagement;
            }
        }
        /// <summary>
        /// Gets the user id of the current user.
        /// </summary>
        string UserId
        {
            get
            {
                // Read from the current user on each access rather than cached.
                return CurrentUser.UserId;
            }
        }
        /// <summary>
        /// Gets whether password validation rules are in force. Read-only.
        /// </summary>
        public bool PasswordValidation
        {
            get
            {
                // Asked of the plug-in on every read, so it reflects the plug-in's current
                // setting.
                return UserManagement.PasswordValidation;
            }
        }
        /// <summary>
        /// Gets whether this change is a mandatory password change.
        /// </summary>
        public bool IsMandatory
        {
            get
            {
                return isMandatory;
            }
        }
        /// <summary>
        /// Calls the plug-in's password change method.
        /// </summary>
        /// <param name="currentPassword">currentPassword current user's password.</param>
        /// <param name="newPassword">newPassword</param>
        public void ChangePassword ( string currentPassword, 
            string newPassword )
        {
            // The change is always made for the current user; any exception is left to the caller,
            // which shows its message.
            UserManagement.SetUserPassword ( UserId, currentPassword, 
                newPassword );
        }

}
}
