/*
 * Holds one pending user-management change as data and applies it later to an IUserManagement
 * through Commit. Each static factory fills the private constructor with just the slots its kind
 * needs, and Commit switches on Type to call the matching target method with those slots.
 * Instances can therefore be queued and replayed in order against any IUserManagement.
 */
using System;
using NormeRex.PlugIns.Interfaces.Security;

namespace UserManagementLibrary.Transactions
{
    /// <summary>
    /// One recorded change, replayed by Commit. Only the fields used by its Type are set.
    /// </summary>
    class UserAction
    {
        /// <summary>
        /// Null for Create and Update. The other kinds pass it unchanged as the target user.
        /// </summary>
        private string UserName { get; set; }
        private UserActionType Type { get; set; }
        /// <summary>
        /// Set only by the Create and Update factories, which are the only cases in Commit that
        /// read it.
        /// </summary>
        private IUserSettings Settings { get; set; }
        /// <summary>
        /// Holds the old password for SetPassword and the message for SetLoginSummary.
        /// </summary>
        private string StringValue { get; set; }
        private string StringValue2 { get; set; }
        /// <summary>
        /// Read only by the enabled and locked cases. Other kinds leave it false.
        /// </summary>
        private bool State { get; set; }
        private DateTime TimeStamp { get; set; }

        /// <summary>
        /// Private, so instances come only from the factories below, which keep Type and the filled
        /// slots consistent.
        /// </summary>
        private UserAction(string userName, UserActionType type, IUserSettings settings, string stringValue = null, string stringValue2 = null, bool state = default(bool),
                                                DateTime timeStamp = default(DateTime))
        {
            UserName = userName;
            Type = type;
            Settings = settings;
            StringValue = stringValue;
            StringValue2 = stringValue2;
            State = state;
            TimeStamp = timeStamp;
        }

        public void Commit(IUserManagement userManagement)
        {
            // Checked before the switch, so a null target throws even for a Type that has no case.
            if (userManagement == null)
            {
                throw new ArgumentNullException("userManagement");
            }

            // A Type with no case here does nothing.
            switch (Type)
            {
                case UserActionType.Create:
                    userManagement.CreateUser(Settings);
                    break;
                case UserActionType.Update:
                    // The key comes from Settings itself, so updating a user under a different
                    // name needs a different Settings object.
                    userManagement.UpdateUser(Settings.UserName, Settings);
                    break;
                case UserActionType.SetPassword:
                    // StringValue is the old password and StringValue2 the new one, matching the
                    // factory below.
                    userManagement.SetUserPassword(UserName, StringValue, StringValue2);
                    break;
                case UserActionType.SetEnabledState:
                    userManagement.SetUserEnabledState(UserName, State);
                    break;
                case UserActionType.SetLockedState:
                    userManagement.SetUserLockedState(UserName, State);
                    break;
                case UserActionType.SetLoginSummary:
                    userManagement.SetUserLoginSummary(UserName, StringValue);
                    break;
            }
        }

        public static UserAction GetCreateUserAction(IUserSettings settings)
        {
            // Create and Update carry no user name. The target reads it from Settings.
            return new UserAction(null, UserActionType.Create, settings);
        }

        public static UserAction GetUpdateUserAction(IUserSettings settings)
        {
            return new UserAction(null, UserActionType.Update, settings);
        }

        public static UserAction GetSetPasswordUserAction(string userName, string oldPassword, string newPassword)
        {
            return new UserAction(userName, UserActionType.SetPassword, null, oldPassword, newPassword);
        }

        public static UserAction GetSetEnabledStateUserAction(string userName, bool state)
        {
            // The named argument skips both string slots, so they stay null.
            return new UserAction(userName, UserActionType.SetEnabledState, null, state: state);
        }

        public static UserAction GetSetLockedStateUserAction(string userName, bool state)
        {
            return new UserAction(userName, UserActionType.SetLockedState, null, state: state);
        }

        /// <summary>
        /// The message goes into StringValue, which is the slot Commit reads for this kind.
        /// StringValue2 stays null.
        /// </summary>
        public static UserAction GetSetUserLoginSummaryAction(string userName, string message)
        {
            return new UserAction(userName, UserActionType.SetLoginSummary, null, stringValue: message);
        }
    }
}
