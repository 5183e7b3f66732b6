/*
 * Starts a desktop process that takes its logging and a security manager client from a dependency
 * container, then starts the client on the current thread's WPF dispatcher and runs that
 * dispatcher's loop. The container is built in the static constructor, so logging is ready before
 * Main runs. Main logs any exception and disposes the container in every case, and the container
 * disposes the client before tearing itself down.
 */
using NormeRex.Desktop.Security;

namespace AuthenticationController
{
    internal static class BuildInfo
    {
        public static readonly System.DateTime BuildDate = new System.DateTime(2024, 6, 27);
    }
    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
    internal class AuthProgram
    {
        /// <summary>
        /// The static constructor runs before Main, so the logging services used at the start of
        /// Main are always resolved by then.
        /// </summary>
        static AuthProgram()
        {
            container = new AuthContainer();
            logInitializer = container.Resolve<NormeRex.PlugIns.Logging.ILogInitializer>();
            log = container.Resolve<NormeRex.PlugIns.Logging.ILog>();
        }
        public AuthProgram()
        {
        }
        private static NormeRex.PlugIns.Logging.ILogInitializer LogInitializer
        {
            get
            {
                return logInitializer;
            }
        }
        private static NormeRex.PlugIns.Logging.ILog Log
        {
            get
            {
                return log;
            }
        }
        private static readonly NormeRex.PlugIns.IDependencyContainer container;
        private static readonly NormeRex.PlugIns.Logging.ILogInitializer logInitializer;
        private static readonly NormeRex.PlugIns.Logging.ILog log;
        [System.STAThread()]
        private static void Main(string[] args)
        {
            // Init is called before any Log call.
            LogInitializer.Init("AuthController");
            Log.Debug("AuthController temp path:" + System.IO.Path.GetTempPath(), null);
            try
            {
                Log.Debug("Authentication Controller is started.", null);
                NormeRex.Desktop.Security.ISecurityManagerClient securityManagerClient = container.Resolve<NormeRex.Desktop.Security.ISecurityManagerClient>();
                // The && short-circuits, so Initialize is never called when the client is
                // disabled; in that case, or when Initialize returns false, Main skips the loop
                // and logs completion.
                if (securityManagerClient.IsEnabled && securityManagerClient.Initialize(System.Windows.Threading.Dispatcher.CurrentDispatcher))
                {
                    // Blocks this thread until the dispatcher is shut down.
                    System.Windows.Threading.Dispatcher.Run();
                }
                Log.Debug("Auth Controller execution completed.", null);
            }
            catch (System.Exception exception)
            {
                Log.Error("Authentication Controller could not be started.", exception);
            }
            finally
            {
                // Runs after a normal exit and after a logged exception.
                container.Dispose();
            }
        }
    }
}
namespace AuthenticationController
{
    internal class AuthContainer : NormeRex.Security.ElevatedContainer
    {
        public AuthContainer()
        {
            RegisterInstance(NormeRex.PlugIns.Security.ApplicationConfiguration.Controller);
            this.RegisterSecurityTypes();
            RegisterSingleton<NormeRex.Desktop.Security.ISecurityManagerClient, NormeRex.Desktop.Security.SecurityManagerClient>();
        }
        public override void Dispose()
        {
            // Disposes the singleton client first, while the base container is still usable.
            Resolve<NormeRex.Desktop.Security.ISecurityManagerClient>().Dispose();
            base.Dispose();
        }
    }
}
