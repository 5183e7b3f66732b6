/*
 * Runs AuthenticationService as a Windows service through Topshelf. Main initialises logging,
 * raises the thread pool minimum, then hands control to HostFactory.Run, which constructs the
 * service and forwards start, stop, session and power events to it. Logging parts are resolved
 * from one static AppDependencyContainer.
 */
namespace Helpers
{
    #region Using Directives

    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Logging;
    using NormeRex.Desktop.Configuration;
    using NormeRex.Desktop.Logging;
    using NormeRex.Security.SyncService;
    using Topshelf;
    using NormeRex.Factory;
    #endregion

    internal class SyncServiceProgram
    {
        #region Fields

        private const string SERVICENAME = "NormeRex.Security.SyncService";

        #endregion

        #region Properties

        private static IDependencyContainer Container
        {
            get
            {
                return dependencyContainer;
            }
        }

        private static ILogInitializer LogInitializer
        {
            get
            {
                // Resolved again on each access rather than cached, so whether callers share one
                // instance depends on the container's singleton registration.
                return Container.Resolve<ILogInitializer>();
            }
        }

        private static ILog Log
        {
            get
            {
                return Container.Resolve<ILog>();
            }
        }

        #endregion

        /// <summary>
        /// Static initialisers run before Main, so the properties above can resolve from this
        /// container even though they are declared earlier.
        /// </summary>
        private static readonly IDependencyContainer dependencyContainer = new AppDependencyContainer();


        #region Functions

        private static void Main(string[] args)
        {
            LogInitializer.Init("SyncService");
            // Lets the pool create up to 32 worker and 32 I/O completion threads on demand without
            // waiting for its gradual thread injection.
            bool result = System.Threading.ThreadPool.SetMinThreads(32, 32);

            var exitCode = HostFactory.Run(_ =>
            {
                _.Service<AuthenticationService>(__ =>
                    {
                        __.ConstructUsing(settings => new AuthenticationService(settings,Log));
                        __.WhenStarted(svc => svc.Start());
                        __.WhenStopped(svc => svc.Stop());
                        __.WhenSessionChanged((svc, sc) => svc.OnSessionChanged(sc));
                        __.WhenPowerEvent((svc, pe) => svc.PowerEvent(pe));
                    });

                _.RunAsLocalSystem();
                _.StartAutomatically();

                _.SetDescription("NormeRex Security Authentication Synchronization Service");
                _.SetDisplayName(SERVICENAME);
                _.SetServiceName(SERVICENAME);

                _.EnableSessionChanged();
                // Recovery steps apply in order: the first failure restarts at once, the second
                // after one minute, and later ones after five; the failure count resets after one
                // day.
                _.EnableServiceRecovery(r =>
                {
                    r.RestartService(delayInMinutes: 0); //first
                    r.RestartService(delayInMinutes: 1); //second
                    r.RestartService(delayInMinutes: 5); //subsequents
                    r.SetResetPeriod(days: 1);
                });

            });
        }

        #endregion
    }
}
