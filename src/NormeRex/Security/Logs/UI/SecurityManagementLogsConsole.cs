namespace NormeRex.Security.Logs.UI
{
    using System;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Logging;
    using NormeRex.Security.Data.Interfaces;
    using Reporting;

    /// <summary>
    /// The service that launches the security management logs console.
    /// </summary>
    public class SecurityManagementLogsConsole
    {
        /// <summary>
        /// The root dependency injection container.
        /// </summary>
        private readonly IDependencyContainer container;

        /// <summary>
        /// The log to which event should be added.
        /// </summary>
        private readonly ILog log;

        /// <summary>
        /// Initializes a new instance of the <see cref="SecurityManagementLogsConsole" /> class.
        /// </summary>
        /// <param name="container">The container from which to derive dependencies.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="container" /> is
        /// <see langword="null" />.</exception>
        public SecurityManagementLogsConsole(IDependencyContainer container)
        {
            // Checked before any use so a missing container fails with a clear argument error
            // rather than at the Resolve call.
            if (container is null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            this.container = container;
            // The log is resolved once here, so a missing ILog registration fails at construction
            // rather than at display time.
            this.log = container.Resolve<ILog>();
        }

        /// <summary>
        /// Gets the root dependency injection container.
        /// </summary>
        private IDependencyContainer Container => this.container;

        /// <summary>
        /// Gets the log to which event should be added.
        /// </summary>
        private ILog Log => this.log;

        /// <summary>
        /// Displays the log console.
        /// </summary>
        /// <param name="configuration">The configuration for the log console.</param>
        public void Display(ILogsConsoleConfiguration configuration)
        {
            // A child container keeps the configuration registration local to this one display, so
            // repeated calls do not see each other's configuration.
            var container = this.Container.CreateChildContainer();

            try
            {
                // Registered before the window is resolved so the window can receive this
                // configuration.
                container.RegisterInstance(configuration);

                var dialog = container.Resolve<LogConsoleWindow>();

                // Blocks until the window closes; the dialog result is not used.
                var result = dialog.ShowDialog();
            }
            catch (Exception exception)
            {
                // Display failures are logged and not rethrown, so callers never see an exception
                // from showing the console.
                this.Log.Error($"The {configuration.ConsoleType} logs dialog failed to display.", exception);
            }
            finally
            {
                // Runs on success and failure alike, so the child container never outlives this
                // call.
                container?.Dispose();
            }
        }
    }
}
