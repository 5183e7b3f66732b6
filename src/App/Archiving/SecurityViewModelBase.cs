/*
 * Holds the services every security view model needs, resolving them from one dependency container
 * at construction. It then loads the current user's settings, and construction fails unless that
 * user is registered. Derived classes add their own behaviour and decide how busy indicators are
 * provided.
 */
using System;
using GalaSoft.MvvmLight;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Common.UI;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.SecurityManagement;
using NormeRex.Security.SecurityManagement.Transactions;

namespace App.Archiving
{
    internal abstract class SecurityViewModelBase : GalaSoft.MvvmLight.ViewModelBase
    {
        private readonly IDependencyContainer container;
        private readonly ILog log;
        private readonly ExceptionHandler exceptionHandler;
        private readonly IMessageBoxManager messageBoxManager;
        private readonly TransactionUserManagement userManagement;
        private readonly CurrentUser currentUser;

        /// <summary>
        /// Resolution order matters because GetCurrentUserSettings reads UserManagement and
        /// CurrentUser. Derived constructors such as the logs view model read CurrentUserSettings,
        /// so it is populated before they run.
        /// </summary>
        protected SecurityViewModelBase(IDependencyContainer container)
        {
            if (container == null)
                throw new ArgumentNullException("container");

            this.container= container;
            exceptionHandler = Container.Resolve<ExceptionHandler>();
            messageBoxManager = Container.Resolve<IMessageBoxManager>();
            log = Container.Resolve<ILog>();
            userManagement = Container.Resolve<TransactionUserManagement>();
            currentUser = Container.Resolve<CurrentUser>();
            CurrentUserSettings = GetCurrentUserSettings();
        }

        protected IDependencyContainer Container { get { return container; } }

        protected ILog Log { get { return log; } }

        protected ExceptionHandler ExceptionHandler { get { return exceptionHandler; } }

        protected IMessageBoxManager MessageBoxManager { get { return messageBoxManager; } }
        
        protected TransactionUserManagement UserManagement { get { return userManagement; } }

        protected CurrentUser CurrentUser { get { return currentUser; } }

        protected IUserSettings CurrentUserSettings { get; set; }

        private IUserSettings GetCurrentUserSettings()
        {
            // A null result means the user has no settings record. The resulting exception aborts
            // construction of any derived view model.
            var userSettings = UserManagement.GetUserSettings(CurrentUser.UserId);
            if (userSettings == null)
                throw new ArgumentException("The current user is not registered.");

            return userSettings;
        } 

        /// <summary>
        /// Implementations return a disposable whose disposal ends the busy state. Callers wrap
        /// long operations in a using block around it.
        /// </summary>
        protected internal abstract IDisposable BeginBusy(String loadingMessage);
    }
}
