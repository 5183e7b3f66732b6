/*
 * Hosts the setup wizard as a WPF application. The constructor sets up logging and the message box
 * service from a dependency container. Startup resolves a launcher, passes it the command-line
 * arguments and shuts the app down once that call returns or throws. Failures from startup or the
 * dispatcher are logged, unwrapped and shown before shutdown, and the container is disposed on
 * exit.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Shared;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Logging;
namespace NormeRex.Desktop.Security.SetupWizard
{
public partial class App : Application
{
private readonly IMessageBoxManager messageBoxManager;
private readonly ILog log;
private readonly IDependencyContainer container = new SecuritySetup.SetupContainer();

public App()
{
// Registering this instance first means anything later resolved from this container that asks for
// App receives this same object.
Container.RegisterInstance(this);
Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
// The initializer runs before ILog is resolved on the next line.
Container.Resolve<ILogInitializer>().Init("SetupWizard");
log = Container.Resolve<ILog>();
Log.Debug(NormeRex.ConfigurationLogBuilder.Build(), SecuritySetup.LastErrorHolder.LastError);
messageBoxManager = Container.Resolve<IMessageBoxManager>();
}

private IDependencyContainer Container
{
get
{
return container;
}
}

private NormeRex.PlugIns.Desktop.IMessageBoxManager MessageBoxManager
{
get
{
return messageBoxManager;
}
}

private ILog Log
{
get
{
return log;
}
}

private void App_OnStartup(object sender, StartupEventArgs args)
{
Log.Debug(string.Format("{0} has started.", GetType()), SecuritySetup.LastErrorHolder.LastError);
try {
Container.Resolve<SecuritySetup.SetupWizardLauncher>().Run(args.Args);
} catch (Exception exception) {
HandleException(exception);
}
// Shutdown follows Run whether it returned or failed.
Shutdown();
}

private void App_OnExit(object sender, ExitEventArgs e)
{
Log.Debug(string.Format("Shutting down {0}", GetType()), SecuritySetup.LastErrorHolder.LastError);
(Container as IDisposable)?.Dispose();
}

private void App_OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
{
HandleException(e.Exception);
// Marking the exception handled stops WPF's default crash path so the app can close itself.
e.Handled = true;
Shutdown();
}

private void HandleException(Exception exception)
{
Log.Fatal("Application exception occurred.", exception);
exception = UnwrapException(exception);
string message;
var userMessageException = SecuritySetup.UserMessageExceptionCaster.AsUserMessageException(exception);
// Only exceptions the caster recognises show their own text; any other exception gets the generic
// message.
message = userMessageException == null ? "Internal error occurred that prevents this application from functioning normally." : userMessageException.Message;
MessageBoxManager.Show(message + "\r\nAdditional information is available in log files. The application will now close.",
    "Application Error", MessageBoxButton.OK, MessageBoxImage.Hand, null, SecuritySetup.CallbacksHolder.Callbacks);
}

private Exception UnwrapException(Exception exception)
{
// Steps inward while the current exception matches either caster, stopping at one that matches
// neither or has no inner exception. For example, an invocation exception wrapping a
// missing-dependency exception that wraps an IOException returns the IOException.
while (true)
{
    if (exception.InnerException == null) {
        return exception;
    }
    if (SecuritySetup.InvocationExceptionCaster.TryCast(exception) == null) {
        if (SecuritySetup.MissingDependencyCaster.TryCast(exception) == null) {
            return exception;
        }
    }
    exception = exception.InnerException;
}
}
}
}
