/*
 * Coordinates sign-in and sign-out around a security client that is resolved from the dependency
 * container only on first use. Authentication first runs the security configurator, and opens the
 * login flow only when that succeeds and security is enabled. A failed configuration or a failed
 * login yields false. Logout runs only when security is initialized, enabled and set for explicit
 * authentication, and shows a "Logging out..." notification that is completed in a finally block.
 * A small immutable request type pairs a choice with an optional message and title.
 */
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Security;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace App.PackageSignatures
{
	internal class ApplicationSecurity
	{
        #region Member Variables (5)

        private readonly IDependencyContainer Container;
        private readonly ISecurityConfigurator SecurityConfigurator;
        /// <summary>
        /// Lazy defers resolving the security client until Security is first read, so the
        /// constructor itself never resolves it.
        /// </summary>
        private readonly Lazy<ISecurityManagerClient> LazySecurity;
        private readonly INotificationService NotificationService;
        private readonly ILog Log;

        #endregion Member Variables

        #region Constructors (1)

        public ApplicationSecurity(IDependencyContainer container, ISecurityConfigurator securityConfigurator, INotificationService notificationService, ILog log)
        {
            if (container == null) 
                throw new ArgumentNullException("container");
            Container = container;
            SecurityConfigurator = securityConfigurator ?? throw new ArgumentNullException("securityConfigurator");
            NotificationService = notificationService ?? throw new ArgumentNullException("notificationService");
            Log = log ?? throw new ArgumentNullException("log");
            LazySecurity = new Lazy<ISecurityManagerClient>(() => Container.Resolve<ISecurityManagerClient>());
        }

        #endregion Constructors

        #region Properties (1)

        private ISecurityManagerClient Security { get { return LazySecurity.Value; } }

        #endregion Properties

        #region Methods (6)

        // Public Methods (4) 

        public async Task<bool> Authenticate(Window window)
        {
            Log.Debug("ApplicationSecurity.Authenticate", Category.Startup);
            // The result has three states: true means the configuration is valid and security is
            // enabled, null means valid but disabled, and false means invalid.
            var authenticationHandled = this.RaiseAuthentication(window);
            if (authenticationHandled == true)
            {
                if (await Security.LogIn(window, false))
                    return true;
                Log.Warn("Authentication failed. MADE.Shutdown is invoked.", Category.Startup);
                return false;
            }
            // Only null or false reach here: null (security disabled) returns true without any
            // login, and false returns false.
            return !authenticationHandled.HasValue;
        }

        public bool RequiresExplicitAuthentication()
        {
            // The && short-circuits, so the lazy Security client is not resolved unless the
            // application context reports security as initialized.
            if (Container.Resolve<IApplicationContext>().IsSecurityInitialized && Security.IsEnabled)
            {
                if (Security.ExplicitAuthentication)
                    return true;
            }
            return false;
        }

        public async Task RaiseAuthenticationDialog()
        {
            Log.Debug("RaiseAuthenticationDialog", Category.Startup);
            // Passes no owner window and forces initialization; the window is brought forward only
            // when the result is true.
            var authenticationHandled = this.RaiseAuthentication(null, true);
            if (authenticationHandled == true)
                await Security.BringAuthenticationWindowToFront();
        }

        public async Task Logout()
        {
            if (this.RequiresExplicitAuthentication())
            {
                var notification = this.ShowPuppetNotification();
                try
                {
                    // Exceptions are logged and not rethrown, so Logout completes normally even
                    // when LogOut fails.
                    await Security.LogOut();
                }
                catch (Exception ex)
                {
                    Log.Error("Log out error occurred.", ex);
                }
                finally
                {
                    notification.Complete("");
                }
            }
        }

        // Private Methods (2) 

        private INotificationController ShowPuppetNotification()
        {
            // default(NotificationType) is the enum's zero value, and a zero FadeOutDelay applies
            // to this notification.
            var notification = NotificationService.ShowPuppet(
                "Logging out...",
                "NormeRex Desktop",
                default(NotificationType),
                new NotificationOptions { FadeOutDelay = TimeSpan.Zero }
            );
            return notification;
        }

        /// <summary>
        /// Maps configurator failure to false, and otherwise maps Security.IsEnabled to true or
        /// null.
        /// </summary>
        private bool? RaiseAuthentication(Window owner, bool force = false)
        {
            if (SecurityConfigurator.Init(owner, force))
            {
                return (Security.IsEnabled) ? true : null;
            }
            else
            {
                Log.Warn("Security configuration is not valid. MADE.Shutdown is invoked.", Category.Startup);
                return false;
            }
        }

        #endregion Methods
    }

    internal class MessageRequest
    {
        #region Constructors (1)

        /// <summary>
        /// Message and title default to null when omitted; the properties are set only here.
        /// </summary>
        public MessageRequest(Choice behavior, string message = null, string title = null)
        {
            Behavior = behavior;
            Message = message;
            Title = title;
        }

        #endregion Constructors

        #region Properties (3)

        public Choice Behavior { get; private set; }

        public string Message { get; private set; }

        public string Title { get; private set; }

        #endregion Properties
    }
}
