/*
 * Wraps a SecurityManager in a COM-visible class so that COM and script clients can log users in
 * and out, query the logged-in user, check operation permissions and receive logout notifications.
 * The constructor locates the security configuration file, creates the manager through
 * SecurityManagerFactory and subscribes to its UserLoggedOut event. The private handler then
 * forwards each logout to the COM-facing UserLoggedOut event as a username and an integer type.
 * The other public methods delegate straight to the wrapped manager, and Dispose unsubscribes the
 * handler before releasing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SecurityManagementLibrary;
using System.Windows;
using System.IO;

using System.Runtime.InteropServices;

namespace MantaSecurity
{
    /// <summary>
    /// Simple COM exposed class that proxies calls to the security manager.
    /// 
    /// Also demonstrates how to expose a simple event of void return type using delegates and ComSourceInterfaces attribute,
    /// similar to approach used by the .NET Control wrappers for ActiveX
    /// </summary>
    /// 
    [Guid("14BC6B3C-59F2-4772-A792-E2A9DF0CBBFB"),
        InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface MantaSecurityManagerEvents
    {
        /// <summary>
        /// Dispatch source interface for COM event sinks; the method name and signature must match
        /// the UserLoggedOut event on the class so ComSourceInterfaces can route the event to it.
        /// </summary>
        void UserLoggedOut(string username, int logoutType);
    }

    /// <summary>
    /// Signature mirrors the source interface method so COM clients receive plain string and int
    /// arguments.
    /// </summary>
    public delegate void UserLoggedOutDelegate(string username, int logoutType);

    /// <summary>
    /// AutoDual exposes every public member to COM through a dual interface, so both early-bound
    /// and late-bound clients can call it.
    /// </summary>
    [ComVisible(true), Guid("9BD169B2-E20B-40a5-A32F-3C021F58CED8"),
#pragma warning disable 0618 // ignore obsolete warning for ComSourceInterfaces
    ComSourceInterfaces(typeof(MantaSecurityManagerEvents)),
#pragma warning restore 0618
    ClassInterface(ClassInterfaceType.AutoDual)]
    public class MantaSecurityManager
    {
        /// <summary>
        /// Created in the constructor and used by every public method.
        /// </summary>
        private SecurityManager _securityManager;
        /// <summary>
        /// Guards Dispose so that the unsubscribe and release happen at most once, whether Dispose
        /// is called explicitly or from the finalizer.
        /// </summary>
        private bool _isDisposed = false;

        public MantaSecurityManager()
        {
            try
            {
                string securityConfigFilePath;
                // GetTypeFromProgID returns null when the ProgID is not registered, which selects
                // the fallback config path below.
                Type mantaPathsType = Type.GetTypeFromProgID("MAdmin.MantaPaths");
                string securityDataFolder = null;
                string loginWindowTitle = "Log In";

                if (mantaPathsType != null)
                {
                    // try to get the security configuration file from the installation directory if it exists
                    dynamic mantaPaths = Activator.CreateInstance(mantaPathsType);
                    dynamic installDir = mantaPaths.InstalledDir;

                    dynamic mantaPreferencesType = Activator.CreateInstance(Type.GetTypeFromProgID("MAdmin.MantaPreferences"));
                    // Produces a title such as "Log In to " followed by the product name reported
                    // by the preferences object.
                    loginWindowTitle += " to " + mantaPreferencesType.ProductName;
                    securityDataFolder = mantaPreferencesType.SecurityDataFolder;

                    dynamic securityConfigFile = mantaPreferencesType.SecurityConfigFile;

                    // The config folder is the "Security" subfolder of the installation directory,
                    // and it must already exist.
                    dynamic combinedPath = Path.Combine(installDir, "Security");

                    if (!Directory.Exists(combinedPath))
                    {
                        throw new DirectoryNotFoundException(string.Format("Security config folder folder not found at {0}.", combinedPath));
                     
                    }

                    securityConfigFilePath = Path.Combine(combinedPath, securityConfigFile);

                    
                }
                else
                {
                    // Without the registered paths component, a relative file name is used, so it
                    // resolves against the process's current directory.
                    securityConfigFilePath = "MantaSecurity.config.xml";
                }

                if (!File.Exists(securityConfigFilePath))
                {
                    throw new FileNotFoundException(string.Format("Security configuration file not found at {0}.", securityConfigFilePath));
                }
     
                _securityManager = SecurityManagerFactory.Create(securityConfigFilePath, securityDataFolder);
                _securityManager.LoginWindowTitle = loginWindowTitle;

                _securityManager.DefaultConsole = new UserManagementLibrary.WpfUserManagementConsole();

                // Removed again in Dispose so that the manager no longer holds a reference back to
                // this wrapper.
                _securityManager.UserLoggedOut += _securityManager_UserLoggedOut;
            }
            catch (Exception ex)
            {
                // Construction errors are reported to the user in a message box instead of being
                // thrown to the COM caller.
                System.Windows.MessageBox.Show(ex.Message,
                                         "MantaSecurity Error",
                                         MessageBoxButton.OK,
                                         MessageBoxImage.Exclamation);
                if (_securityManager != null)
                {
                    _securityManager.Dispose();
                }
            }
        }

        /// <summary>
        /// Finalizer routes to the same Dispose, and the _isDisposed flag makes a second call do
        /// nothing.
        /// </summary>
        ~MantaSecurityManager()
        {
            // Do not re-create Dispose clean-up code here.
            Dispose();
        }

        /// <summary>
        /// Unsubscribes first so that no logout events reach this object while the manager is being
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            if (!_isDisposed)
            {
                if (_securityManager != null)
                {
                    try
                    {
                        _securityManager.UserLoggedOut -= _securityManager_UserLoggedOut;
                        _securityManager.Dispose();
                    }
                    catch (Exception ex)
                    {
                        // A failure during release is shown to the user, and the object is still
                        // marked disposed afterwards.
                        System.Windows.MessageBox.Show(ex.Message);
                    }
                }
                _isDisposed = true;
            }
        }

        /// <summary>
        /// Backing multicast delegate for the event; it is null while there are no subscribers.
        /// </summary>
        private UserLoggedOutDelegate _userLoggedOut;
        /// <summary>
        /// Simple proxy event for UserLoggedOut.
        /// </summary>
        public event UserLoggedOutDelegate UserLoggedOut
        {
            // Lock-free add: if another thread changes _userLoggedOut between the read and
            // CompareExchange, the call returns that newer value, which differs from handler, so
            // the loop combines again onto it.
            add
            {
                UserLoggedOutDelegate handler;
                UserLoggedOutDelegate oldHandler;
                oldHandler = _userLoggedOut;
                do
                {
                    handler = oldHandler;
                    var newValue = (UserLoggedOutDelegate)Delegate.Combine(handler, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange(ref _userLoggedOut, newValue, handler);
                } while (oldHandler != handler);
            }
            // Same compare-and-swap retry as add, using Delegate.Remove; removing a delegate that
            // is not subscribed leaves the list unchanged.
            remove
            {
                UserLoggedOutDelegate handler;
                UserLoggedOutDelegate oldHandler;
                oldHandler = _userLoggedOut;
                do
                {
                    handler = oldHandler;
                    var newValue = (UserLoggedOutDelegate)Delegate.Remove(handler, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange(ref _userLoggedOut, newValue, handler);
                } while (oldHandler != handler);
            }
        }

        public string GetAuthenticationClass()
        {
            return _securityManager.AuthenticationClass;
        }
        private void WriteToFile(string msg, string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            using (StreamWriter sw = File.CreateText(path))
            {
                sw.WriteLine(msg);
            }
        }
        /// <summary>
        /// Translates the manager's LogOutEventArgs into the COM event's (string, int) arguments.
        /// </summary>
        private void _securityManager_UserLoggedOut(object sender, NormeRex.PlugIns.Interfaces.Security.LogOutEventArgs e)
        {
            try
            {
                // Call UserLoggedOut proxy delegate

                if (_userLoggedOut != null)
                {
                    // Any exception thrown by a COM subscriber is swallowed by the empty catch
                    // below, so it never propagates back into the security manager.
                    _userLoggedOut((string)e.User, (int)e.Type);

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Passes the parent object through unchanged to the manager, which handles the login
        /// dialog.
        /// </summary>
        public bool LogIn(Object parent)
        {
            return _securityManager.LogIn(parent);
        }

        public bool GetPasswordManagement()
        {
            return _securityManager.PasswordManagement;
        }

        public void AddAuditTrailEntryOperation(string type, string description)
        {
            _securityManager.AddAuditTrailEntryOperation(type, description);
        }

        public void LogOut()
        {
            _securityManager.LogOut();
        }

        // Hide complex properties and methods
        public string GetLoggedInUserName()
        {
            // The "as" cast returns null when LoggedInUser is not a string.
            return _securityManager.LoggedInUser as string;
        }

        public string GetLoggedInUserDetails()
        {
            return _securityManager.LoggedInUserDetails;
        }

        public string GetLoggedInUserFullName()
        {
            return _securityManager.LoggedInUserFullName;
        }

        public string GetLoggedInLastSummary()
        {
            return _securityManager.LoggedInLastSummary;
        }

        public bool AutoLogIn(Object parent, string username, string password)
        {
            return _securityManager.AutoLogIn(parent, username, password);
        }

        /// <summary>
        /// Opens a User Management console
        /// </summary>
        /// <param name="parent"></param>
        public void DisplayUserManagementConsole(Object parent)
        {
            _securityManager.DisplayUserManagementConsole(parent);
        }

        /// <summary>
        /// Opens a Change Password console
        /// </summary>
        /// <param name="parent"></param>
        public void ChangePassword(Object parent)
        {
            _securityManager.DisplayChangePassword(parent, false);
        }

        /// <summary>
        /// Verifies if a named user can perform a named operation
        /// </summary>
        /// <param name="operation"></param>
        /// <returns></returns>
        public bool CanPerformOperation(String definition, String operation)
        {
            // Each permission query also counts as user activity, so the inactivity logout timer
            // restarts before the check.
            try
            {
                // In case call to security manager fails, at least we can return some indication
                _securityManager.ResetLogOutTimeOutTimer();

                return _securityManager.CanUserPerformOperation(definition, operation);
            }
            catch (Exception)
            {
                // Any failure is treated as a denial, so callers never receive an exception from a
                // permission check.
                return false;
            }
        }

        /// <summary>
        ///  Resets the inactivity timer used to log out as used by SDS
        /// </summary>
        public void ResetLogOutTimeOutTimer()
        {
            _securityManager.ResetLogOutTimeOutTimer();
        }

        /// <summary>
        /// Temporary
        /// </summary>
        public void ShowWindow(Object parent)
        {
        }
    }
}
