/*
 * Treats whoever is signed in to Windows as the application user, reusing the XML-backed store of
 * the base class for user settings. LogIn asks a credentials callback for a name and records it as
 * LoggedInUser without checking any password. GetUserCredentials derives that name from the
 * current Windows identity. GetUserSettings builds settings on the fly for the signed-in user, and
 * a per-user text file under local application data holds the last-login summary. LogOut asks for
 * confirmation and then ends the Windows session.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using NormeRex.Security.Common;
using NormeRex.Security.Common.Exceptions;
using NormeRex.PlugIns.Interfaces.Security;
using Common;
using System.Runtime.InteropServices;
using System.IO;
using XmlAuthenticationLibrary;
using System.Windows;

namespace WindowsAuthenticationLibrary
{
    public class WindowsAuthentication : SimpleXmlAuthentication
    {[DllImport("user32.dll")]
       public static extern int ExitWindowsEx(int uFlags, int dwReason);

        public WindowsAuthentication()
        {
        }

        /// <summary>
        /// Returns null on success, or a message when the callback raises SecurityException; other
        /// exceptions propagate unchanged.
        /// </summary>
        protected override string LogIn(Func<object, UserCredentials?> credentialsProvider, object ownerWindowHandle, out string providedUserName)
        {
            ValidateState();
            
            if (LoggedInUser != null)
                throw new UserAlreadyLoggedInException();

            // Assigned before the try so the out parameter has a value on the SecurityException
            // path too.
            providedUserName = null;
      
            try
            {
                _timeOutTimer.UpdateInterval(0);
                // A null result from the callback becomes a default UserCredentials rather than
                // throwing.
                var credentials = credentialsProvider(ownerWindowHandle).GetValueOrDefault();
                var userName = credentials.UserName;

                LoggedInUser = userName;
                providedUserName = userName;
                return null;
            }
            catch (System.Security.SecurityException) 
            {
                return "User does not have enough privileges for this operation.";
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected override UserCredentials? GetUserCredentials(object ownerWindowHandle)
        {
            var identity = WindowsIdentity.GetCurrent();
            if (identity == null)
                return null;
            
            var name = identity.Name;
            // Drops the domain prefix: for "DOMAIN\alice", IndexOf gives 6, so the substring
            // starts at 7 and yields "alice". A name with no backslash gives -1 + 1 = 0 and is
            // kept whole.
            var userName = name.Substring(name.IndexOf("\\") + 1);
            // No password is read for Windows accounts, so an empty one is supplied.
            var userPassword = "";

            return new UserCredentials(userName, userPassword);
        }

        public override string AutoLogIn(string userName, string password)
        {
            throw new InvalidOperationException("The operation is not supported for non-UI authentication.");
        }

        public override void LogOut()
        {
            // Not logged in
            if (LoggedInUser == null)
                throw new InvalidOperationException("User was not logged in");

            // Any answer other than Yes leaves the user logged in and raises no event.
            if (MessageBox.Show("Logging out will log out of Windows, do you want to continue?", "Logging out confirmation", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }

            // Log out
            var prevUserName = LoggedInUser.ToString();
            LoggedInUser = null;
            RaiseLogOut(prevUserName, LogOutType.UserLogOut);

            // Called only after the logout event, so listeners run before the Windows session is
            // ended.
            ExitWindowsEx(0,0);      
        }

        
        public override SecurityLevels ConsoleAccess
        {
            get { return SecurityLevels.None; }
        }

        public override bool PasswordManagement
        {
            get { return false; }
        }

        public override void SetUserLoginSummary(string userName, string lastLoginAttempt)
        {
            IUserSettings setting = GetUserSettings(userName);
            // Nothing is recorded for users without settings or for system administrators.
            if (setting == null || setting.Level == UserLevel.SystemAdministrator)
            {
                return;
            }

            SetLastLoginSummary(userName, lastLoginAttempt);
        }

        public override IUserSettings GetUserSettings(string userName)
        {
            var current = base.GetUserSettings(userName);

            EditableUserSettings editableSetting;
            if (current == null)
            {
                // A Windows user absent from the XML store gets enabled, unlocked settings with
                // the user name as full name. Level, Group and LastLoginAttempt keep their
                // defaults in this case.
                if (userName == (string)LoggedInUser) //if we don't have credentials internally, and the username is the logged in user, then the user must be Windows logged in user.             
                {
                    editableSetting = new EditableUserSettings();
                    editableSetting.UserName = userName;
                    editableSetting.FullName = userName;
                    editableSetting.IsEnabled = true;
                    editableSetting.IsLocked = false;
                }
                else
                {
                    editableSetting = null;
                }
            }
            else
            {
                // Copies the stored settings into an editable object and adds the last-login
                // summary read from disk.
                editableSetting = new EditableUserSettings();
                editableSetting.UserName = current.UserName;
                editableSetting.FullName = current.FullName;
                editableSetting.IsEnabled = current.IsEnabled;
                editableSetting.IsLocked = current.IsLocked;
                editableSetting.Level = current.Level;
                editableSetting.Group = current.Group;
                editableSetting.LastLoginAttempt = GetLastLoginSummary(userName);
            }

            return editableSetting;
        }

        private void SetLastLoginSummary(string userName, string summary)
        {
            // Opening the StreamWriter this way replaces any earlier summary for the user rather
            // than appending to it.
            using (StreamWriter writer = new StreamWriter(GetLastLoginSummaryPath(userName)))
            {
                writer.Write(summary);
            }
        }

        private string GetLastLoginSummary(string userName)
        {
            // A user with no summary file yet gets an empty string.
            if (!File.Exists(GetLastLoginSummaryPath(userName)))
            {
                return string.Empty;
            }

            using (StreamReader reader = new StreamReader(GetLastLoginSummaryPath(userName)))
            {
                return reader.ReadToEnd();
            }
        }

        private string GetLastLoginSummaryPath(string userName)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string subFolder = Path.Combine(folder, "NormeRexSecurityData");

            // The folder is created on every path lookup, reads included. For example, user
            // "alice" maps to NormeRexSecurityData\alice.txt under local application data.
            if (!Directory.Exists(subFolder))
            {
                Directory.CreateDirectory(subFolder);
            }

            return Path.Combine(subFolder, userName + ".txt");
        }

        /// <summary>
        /// Returning null means this class offers no default user name.
        /// </summary>
        public override string DefaultUserName
        {
            get { return null; }
        }
    }
}
