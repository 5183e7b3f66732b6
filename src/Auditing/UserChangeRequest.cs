using System;

using NormeRex.Security.Data.Interfaces;

namespace Auditing
{
    /// <summary>
    /// Represents a user management change that has been staged for application.
    /// </summary>
    internal class UserChangeRequest
    {
        /// <summary>
        /// Constructs a new staged user-management change.
        /// </summary>
        /// <param name="userId">The ID of the user being changed.</param>
        /// <param name="type">The type of change being staged.</param>
        /// <param name="settings">The new user settings (if applicable).</param>
        /// <param name="stringValue">A new string value (for example a password).</param>
        /// <param name="stringValue2">A second string value (for example the user's password hint).</param>
        /// <param name="state">A state, either 'enabled' or 'locked'.</param>
        private UserChangeRequest(string userId, UserChangeKind type, IUserSettings settings, string stringValue, string stringValue2, bool state)
        {
            this.UserId        = userId;
            this.Type          = type;
            // Settings is null for every kind except NewUser, SetSettings and SetUserId; the
            // constructor is private, so the factories alone decide which fields are filled for
            // each kind.
            this.Settings      = settings;
            // StringValue holds the password for SetPassword but the login summary for
            // SetLoginInfo, so its meaning depends on Type.
            this.StringValue   = stringValue;
            this.StringValue2  = stringValue2;
            // State defaults to false for every kind except SetEnabled and SetLocked, so its value
            // means nothing for any other kind.
            this.State         = state;
            // The local clock time is taken when the change is staged, not when it is applied, so
            // it records the request time even if ApplyTo runs much later. It is local time, so
            // values can repeat or jump across a daylight-saving change.
            this.TimeStamp     = DateTime.Now;
        }

        /// <summary>
        /// The ID of the user.
        /// </summary>
        private string UserId { get; }

        /// <summary>
        /// The type of user change represented by this object.
        /// </summary>
        private UserChangeKind Type { get; }

        /// <summary>
        /// The new user's settings (if applicable).
        /// </summary>
        private IUserSettings Settings { get; }

        /// <summary>
        /// The new user's password.
        /// </summary>
        private string StringValue { get; }

        /// <summary>
        /// The new user's password hint.
        /// </summary>
        private string StringValue2 { get; }

        /// <summary>
        /// The state of the user's account (enabled/locked).
        /// </summary>
        private bool State { get; }

        /// <summary>
        /// The time stamp of the request.
        /// </summary>
        private DateTime TimeStamp { get; }


        /// <summary>
        /// Executes the staged user management change.
        /// </summary>
        /// <param name="userManagement">The user management object.</param>
        public void ApplyTo(IUserManagement userManagement)
        {
            // Checked before the switch so that a null store fails here even for a kind with no
            // matching case.
            if (userManagement == null)
                throw new ArgumentNullException("userManagement");
            // Each kind reads only the fields its factory fills: NewUser uses Settings alone,
            // SetPassword uses both strings, SetLoginInfo uses StringValue, and the two state
            // kinds use State. A kind with no case here is silently ignored, so a new
            // UserChangeKind value needs a case added or its requests will do nothing when
            // applied.
            switch (this.Type)
            {
                // UserId is always null for this kind, since the user does not exist yet, so the
                // settings must carry the identity.
                case UserChangeKind.NewUser:
                    userManagement.AddUser(this.Settings);
                    break;
                case UserChangeKind.SetSettings:
                    userManagement.UpdateUser(this.UserId, this.Settings);
                    break;
                case UserChangeKind.SetPassword:
                    userManagement.SetUserPassword(this.UserId, this.StringValue, this.StringValue2);
                    break;
                case UserChangeKind.SetEnabled:
                    userManagement.SetUserEnabledState(this.UserId, this.State);
                    break;
                case UserChangeKind.SetLocked:
                    userManagement.SetUserLockedState(this.UserId, this.State);
                    break;
                case UserChangeKind.SetLoginInfo:
                    userManagement.SetUserLoginSummary(this.UserId, this.StringValue);
                    break;
                // A rename passes the current ID together with the settings, so the new ID is
                // taken from Settings rather than from UserId; UserId must still hold the old ID
                // at the time the change is applied.
                case UserChangeKind.SetUserId:
                    userManagement.RenameUser(this.UserId, this.Settings);
                    break;
            }
        }


        /// <summary>
        /// Creates a new staged user object.
        /// </summary>
        /// <param name="settings">The user's settings.</param>
        /// <returns>The new staged object.</returns>
        public static UserChangeRequest ForAddUser(IUserSettings settings) => new UserChangeRequest(null, UserChangeKind.NewUser, settings, null, null, false);

        /// <summary>
        /// Creates a new staged user object.
        /// </summary>
        /// <param name="userId">The user's ID.</param>
        /// <param name="settings">The user's settings.</param>
        /// <returns>The new staged object.</returns>
        public static UserChangeRequest ForUpdateUser(string userId, IUserSettings settings) => new UserChangeRequest(userId, UserChangeKind.SetSettings, settings, null, null, false);

        /// <summary>
        /// Creates a new staged user object.
        /// </summary>
        /// <param name="userId">The user's ID.</param>
        /// <param name="settings">The user's settings.</param>
        /// <returns>The new staged object.</returns>
        public static UserChangeRequest ForRenameUser(string userId, IUserSettings settings) => new UserChangeRequest(userId, UserChangeKind.SetUserId, settings, null, null, false);

        /// <summary>
        /// Creates a new staged user object.
        /// </summary>
        /// <param name="userId">The user's ID.</param>
        /// <param name="password">The new password.</param>
        /// <param name="passwordHint">The new password hint.</param>
        /// <returns>The new staged object.</returns>
        public static UserChangeRequest ForSetPassword(string userId, string password, string passwordHint) => new UserChangeRequest(userId, UserChangeKind.SetPassword, null, password, passwordHint, false);

        /// <summary>
        /// Creates a new staged user object.
        /// </summary>
        /// <param name="userId">The user's ID.</param>
        /// <param name="state">The item's state.</param>
        /// <returns>The new staged object.</returns>
        public static UserChangeRequest ForSetEnabledState(string userId, bool state) => new UserChangeRequest(userId, UserChangeKind.SetEnabled, null, null, null, state);

        /// <summary>
        /// Creates a new staged user object.
        /// </summary>
        /// <param name="userId">The user's ID.</param>
        /// <param name="state">The item's state.</param>
        /// <returns>The new staged object.</returns>
        public static UserChangeRequest ForSetLockedState(string userId, bool state) => new UserChangeRequest(userId, UserChangeKind.SetLocked, null, null, null, state);

        /// <summary>
        /// Creates a new staged user object.
        /// </summary>
        /// <param name="userId">The user's ID.</param>
        /// <param name="loginSummary">The plain-text log-in summary to set.</param>
        public static UserChangeRequest ForSetLoginSummary(string userId, string loginSummary) => new UserChangeRequest(userId, UserChangeKind.SetLoginInfo, null, loginSummary, null, false);
    }
}
