/*
 * Opens the user-management and change-password dialogs, creating and showing each window through
 * the injected IDispatcher. Every window opened is tracked in a list. When a window closes it is
 * removed from the list, and Closed is raised once the list is empty. Close asks each tracked
 * window to close on its own dispatcher. DisplayChangePassword registers a PasswordPolicy in a
 * child container, so resolution during that call alone uses that policy.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using App.Archiving;
using GalaSoft.MvvmLight.Threading;
using NormeRex.Common;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Interfaces.Security;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.UserManagement
{
    public class UserManagementConsole : Data.Interfaces.IUserManagementConsole, IUserSessionConsole
    {
        #region Fields
        private readonly IDependencyContainer _container;
        private readonly IDispatcher _dispatcher;
        #endregion
        
        #region Constructors

        public UserManagementConsole(IDependencyContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }
            _container = container;
            // The dispatcher is resolved once here and reused by every Display call.
            _dispatcher = Container.Resolve<IDispatcher>();

            // DispatcherHelper.Initialize captures the constructing thread's dispatcher for
            // MvvmLight's helpers.
            DispatcherHelper.Initialize();
        }
        #endregion

        #region IUserManagementConsole Implementation
        public void Display(object ownerWindowHandle)
        {
            bool? result = 
                Dispatcher.Invoke(() =>
                {
                    UserManagementWindow userManagementWindow = Container.Resolve<UserManagementWindow>();
                    userManagementWindow.Owner = ownerWindowHandle as Window;
                    // Registration must come before ShowDialog, which blocks until the window
                    // closes; registering afterwards would miss Closed, and Close would never
                    // reach the window.
                    RegisterWindow(userManagementWindow);
                    return userManagementWindow.ShowDialog();
                });

            
        }

        public bool DisplayChangePassword(object ownerWindowHandle, bool isMandatory)
        {
            Logger.Trace(String.Format("{0}.{1}", GetType(), "DisplayChangePassword"));

            // Disposing the child container at the end of the using block drops the PasswordPolicy
            // registration, so each call works with a policy built from its own isMandatory.
            using (IDependencyContainer container = Container.CreateChildContainer())
            {
                container.RegisterInstance<PasswordPolicy>(
                    new PasswordPolicy(isMandatory));

                bool? result =
                    Dispatcher.Invoke(() =>
                    {
                        ChangePasswordWindow changePasswordWindow =
                            container.Resolve<ChangePasswordWindow>();
                        changePasswordWindow.Owner = ownerWindowHandle as Window;
                        RegisterWindow(changePasswordWindow);
                        return changePasswordWindow.ShowDialog();
                    });
                // GetValueOrDefault turns a null dialog result into false, so only an explicit
                // true reports success.
                return result.GetValueOrDefault();
            }
        }
        #endregion
        #region IUserSessionConsole Implementation

        public event Action<IUserSessionConsole> Closed;

        /// <summary>
        /// Each open window is closed on its own dispatcher.
        /// </summary>
        public void Close()
        {
            // ToArray takes a snapshot because each close raises OnWindowClosed, which removes the
            // window from _openedWindows while the loop would still be enumerating it; BeginInvoke
            // only queues each close.
            foreach (Window window in _openedWindows.ToArray())
            {
                Window localWindow = window;
                window.Dispatcher.BeginInvoke(new Action(localWindow.Close));
            }
        }

        /// <summary>
        /// Holds each window from RegisterWindow until its Closed event; Close and OnWindowClosed
        /// both use this list.
        /// </summary>
        private readonly List<Window> _openedWindows = new List<Window>();

        private void RegisterWindow(Window window)
        {
            window.Closed += OnWindowClosed;
            _openedWindows.Add(window);
        }

        /// <summary>
        /// Closed is raised once no window the console opened remains open.
        /// </summary>
        private void OnWindowClosed(object sender, EventArgs e)
        {
            _openedWindows.Remove((Window)sender);
            // Example: with the management window and a change-password window open, closing the
            // first leaves a count of 1 and raises nothing; closing the second brings the count to
            // 0 and raises Closed once.
            if (_openedWindows.Count == 0)
            {
                Closed?.Invoke(this);
            }
        }
        #endregion
        #region Private Members

        private IDependencyContainer Container
        {
            get
            {
                return _container;
            }
        }
        private IDispatcher Dispatcher
        {
            get
            {
                return _dispatcher;
            }
        }

        #endregion
    }
}
