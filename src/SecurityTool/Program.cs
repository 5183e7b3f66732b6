/*
 * Starts a desktop security management console as a single-instance process. A static constructor
 * builds a dependency container, registers the management configuration and resolves licensing,
 * notification, message-box and logging services into read-only fields. Main initializes logging,
 * then runs its guards in order (single-instance check, then license validation) before optionally
 * showing a launch notification and opening the user management console through a resolved client.
 * Failures are reported in a message box, and generic exceptions are first unwrapped from
 * reflection and missing-dependency wrappers. Small static holder classes supply the shared values
 * passed into those calls.
 */
using NormeRex;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Licensing;
using System;
using System.Linq;
using PlugIns = NormeRex.PlugIns;

namespace SecurityTool
{
    static class BuildInfo
    {
        public static readonly DateTime BuildDate = new DateTime(2024, 06, 27); 
    }
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {

        }
    }
    class Program
    {
        const string ApplicationName = "NormeRex Desktop Security Management";
        static readonly IDependencyContainer container;
        static readonly PlugIns.Licensing.ILicenseValidator licenseValidator;
        static readonly PlugIns.Notifications.INotificationService notificationService;
        static readonly PlugIns.Desktop.IMessageBoxManager messageBoxManager;
        static readonly PlugIns.Logging.ILogInitializer logInitializer;
        static readonly PlugIns.Logging.ILog log;
        /// <summary>
        /// The configuration is registered before the five Resolve calls, so it is already in the
        /// container when they run. An exception here escapes as a TypeInitializationException
        /// before Main's try block is ever reached.
        /// </summary>
        static Program()
        {

            container = NormeRex.Desktop.Security.SecurityContainerExtensions.RegisterSecurityTypes(new NormeRex.Desktop.Shared.NormeRexDesktopContainer());
            Container.RegisterInstance(PlugIns.Security.ApplicationConfiguration.CreateManagement(ApplicationName));
            licenseValidator = Container.Resolve<PlugIns.Licensing.ILicenseValidator>();
            notificationService = Container.Resolve<PlugIns.Notifications.INotificationService>();
            messageBoxManager = Container.Resolve<PlugIns.Desktop.IMessageBoxManager>();
            logInitializer = Container.Resolve<PlugIns.Logging.ILogInitializer>();
            log = Container.Resolve<PlugIns.Logging.ILog>();

        }
        /// <summary>
        /// Container is read inside the static constructor right after the container field is
        /// assigned, so that assignment must come first.
        /// </summary>
        static IDependencyContainer Container
        {
            get
            {
                return container;
            }
        }
        static PlugIns.Licensing.ILicenseValidator LicenseValidator
        {
            get
            {
                return licenseValidator;
            }
        }
        static PlugIns.Notifications.INotificationService NotificationService
        {
            get
            {
                return notificationService;
            }
        }
        static PlugIns.Desktop.IMessageBoxManager MessageBoxManager
        {
            get
            {
                return messageBoxManager;
            }
        }
        static PlugIns.Logging.ILogInitializer LogInitializer
        {
            get
            {
                return logInitializer;
            }
        }
        static PlugIns.Logging.ILog Log
        {
            get
            {
                return log;
            }
        }

        /// <summary>
        /// WPF windows and message boxes used below require a single-threaded apartment thread.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Logging is initialized first so every later Debug or Error call has a configured
            // log.
            LogInitializer.Init(ApplicationName);
            Log.Debug(ConfigurationLogBuilder.Build(), ExceptionHolder.CurrentException);
            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
            // The mutex is copied into a local so Validate can replace it through ref, and the
            // finally block releases whatever the local then holds.
            var singleInstanceMutex = SingleInstanceMutexHolder.SingleInstanceMutex;
            try
            {
                // Returning here or at the later guards still runs the finally block.
                if (!NormeRex.Common.SingleProcessInstance.Validate(ref singleInstanceMutex))
                {
                    return;
                }
                if(!LicenseValidator.ValidateWithMessages(OwnerWindowHolder.OwnerWindow))
                {
                    return;
                }
                // The match is exact and case-sensitive, so only "/sn" suppresses the launch
                // notification, and "/SN" does not.
                if (!args.Any(arg => arg.Equals("/sn")))
                {
                    var notification = NotificationService.Show("Launching Security Management", "Launching Security",
                        PlugIns.Notifications.NotificationType.Information, NotificationOptionsHolder.Options);
                }
                Log.Debug("Security Management Tool is started.", ExceptionHolder.CurrentException);
                // The using block disposes the client before the finally block disposes the
                // container that created it.
                using (var client = Container.Resolve<NormeRex.Desktop.Security.ISecurityManagerClient>())
                {
                    if (!client.IsEnabled)
                    {
                        return;
                    }
                    // Blocking with GetResult keeps the thread busy until the console task ends
                    // and rethrows the task's own exception rather than an AggregateException.
                    client.DisplayUserManagementConsole(ConsoleArgumentHolder.Argument).GetAwaiter().GetResult();
                }
            }
            catch(NormeRex.Security.SecurityManagement.SecurityManagerException ex)
            {
                // Security manager errors show their own message directly and skip the logging
                // done by the general catch below.
                ExceptionMessageFunc(ex.Message);
            }
            catch (Exception ex)
            {
                // The original exception is logged before unwrapping, so the full wrapper chain is
                // recorded.
                Log.Error("Security Management Tool could not be started.", ex);
                ex = UnpackException(ex);
                // For example, a TargetInvocationException wrapping an
                // ApplicationUserMessageException with message "X" unwraps to it and produces
                // "...could not be started. X".
                var details = ex is ApplicationUserMessageException ? ex.Message : "Please contact support for more information.";
                ExceptionMessageFunc("Security Management Tool could not be started. " + details);
            }
            finally
            {
                Container.Dispose();
                singleInstanceMutex?.ReleaseMutex(); 
            }
        }
        /// <summary>
        /// Peels wrappers while the current exception is a TargetInvocationException or
        /// MissingDependencyException that has an inner exception. For example, TargetInvocation,
        /// then MissingDependency, then IOException yields the IOException, while a wrapper with no
        /// inner exception is returned unchanged.
        /// </summary>
        static Exception UnpackException(Exception exception)
        {
            while (exception.InnerException != null && (
                TargetInvocationCast.AsTargetInvocation(exception) != null ||
                MissingDependencyCast.AsMissingDependency(exception) != null
                ))
            {
                exception = exception.InnerException;
            }
            return exception;
        }
        /// <summary>
        /// Shows the message with a fixed caption, a single OK button and the Hand icon.
        /// </summary>
        static void ExceptionMessageFunc(string message)
        {
            var result = MessageBoxManager.Show(message, "Enhanced Security", System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Hand);
        }
    }

    /// <summary>
    /// Each cast helper uses the as operator and returns null instead of throwing when the value is
    /// not of the target type.
    /// </summary>
    internal sealed class UserMessageCast
    {
        internal static NormeRex.ApplicationUserMessageException AsUserMessage(object value) => value as NormeRex.ApplicationUserMessageException;
    }

    internal sealed class MissingDependencyCast
    {
        internal static NormeRex.MissingDependencyException AsMissingDependency(object value) => value as NormeRex.MissingDependencyException;
    }

    internal sealed class TargetInvocationCast
    {
        internal static System.Reflection.TargetInvocationException AsTargetInvocation(object value) => value as System.Reflection.TargetInvocationException;
    }

    internal sealed class StringConcatenator
    {
        /// <summary>
        /// The + operator treats a null operand as an empty string.
        /// </summary>
        internal static string Concat(string value, string b) => value + b;
    }

    internal sealed class NotificationOptionsHolder
    {
        internal static NormeRex.PlugIns.Notifications.NotificationOptions Options;
    }

    /// <summary>
    /// Static holder fields stay null until assigned, and Main reads them at the moment of each
    /// call.
    /// </summary>
    internal sealed class SingleInstanceMutexHolder
    {
        internal static System.Threading.Mutex SingleInstanceMutex;
    }

    internal sealed class ExceptionHolder
    {
        internal static System.Exception CurrentException;
    }

    internal sealed class OwnerWindowHolder
    {
        internal static System.Windows.Window OwnerWindow;
    }

    internal sealed class ConsoleArgumentHolder
    {
        internal static object Argument;
    }

    internal sealed class ActionsHolder
    {
        internal static System.Action[] Actions;
    }
}
