/*
 * Runs one context-menu command given as two arguments, a command and a target path. The
 * constructor builds the container and resolves the security client, messenger and log from it.
 * RunAsync wraps ExecuteAsync. ExecuteAsync checks the arguments and security, picks an operation
 * from the command string, awaits its lookup and sends the result to a success notification or a
 * failure dialog. Any exception thrown along the way is logged and shown to the user as one
 * generic error. Dispose releases the security client and then the container.
 */
using System;
using System.Threading.Tasks;
using BuildInfo;

namespace ContextMenuOperations
{
    using NormeRex;
    using NormeRex.Desktop.Security;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Desktop;
    using NormeRex.PlugIns.Logging;

    public class ContextMenuHandler : IDisposable
    {
        private readonly IDependencyContainer _container;
        private readonly ISecurityManagerClient _security;
        private readonly UserMessenger _messaging;
        private readonly ILog _log;

        public ContextMenuHandler()
        {
            _container = new SecurityContainer();
            var dispatcher = Container.Resolve<IDispatcher>();

            _security = Container.Resolve<ISecurityManagerClient>();
            _messaging = Container.Resolve<UserMessenger>();

            var logInitializer = Container.Resolve<ILogInitializer>();
            // Logging is initialized with this tool's name before ILog is resolved from the
            // container.
            logInitializer.Init("ES Context Menu");
            _log = Container.Resolve<ILog>();
        }

        private IDependencyContainer Container { get { return this._container; } }
        private ISecurityManagerClient Security { get { return this._security; } }
        private UserMessenger Messaging { get { return this._messaging; } }
        private ILog Log { get { return this._log; } }

        public async Task RunAsync(params string[] arguments)
        {
            // Catches everything ExecuteAsync throws, including the exception for an unsupported
            // command. The user sees only the generic text below, and the details go to the log.
            try
            {
                await ExecuteAsync(arguments);
            }
            catch(Exception exception)
            {
                Log.Error("Secure operation failed.", exception);
                Messaging.ShowError("The operation has failed. Please see log for detailed information.");
            }
        }

        private async Task ExecuteAsync(string[] arguments)
        {
            // Short-circuits, so security is not queried when the argument count is wrong. Each
            // check shows its own error before returning false.
            if(!HasValidArgumentCount(arguments) || !IsSecurityEnabled())
            {
                return;
            }

            var command = arguments[0];
            var targetPath = arguments[1];

            // GetOperation throws for an unknown command before any lookup starts.
            var result = await GetOperation(command).LookupAsync(targetPath);

            HandleResult(result);
        }

        private void HandleResult(OperationResult result)
        {
            if(result.IsSuccess)
            { 
                OnSuccess(result);
            }
            else
            { 
                OnFailure(result);
            }
        }

        private void OnSuccess(OperationResult result)
        {
            Log.Debug(StringConcatenatorTwo.ConcatTwo("Secure file operation has completed successfully. ", result.Message), ErrorState.LastException);
            Messaging.NotifyInformation(result.Message);
        }

        private void OnFailure(OperationResult result)
        {
            // A failure with a null or empty message is dropped without any dialog.
            if(string.IsNullOrEmpty(result.Message))
            {
                return;
            }

            // A cancelled result shows an information box captioned "Cancelled". Any other failure
            // shows the warning-style error box.
            if(result.IsCanceled)
            {
                Messaging.ShowInformation(result.Message, "Cancelled");
            }
            else
            { 
                Messaging.ShowError(result.Message);
            }
        }

        private bool HasValidArgumentCount(string[] arguments)
        {
            var argumentCount = ArrayLengthHelper.GetLength(arguments);
            // Exactly two arguments are accepted. For example, ["/delete"] gives a count of 1 and
            // is rejected.
            if(argumentCount != 2)
            {
                Messaging.ShowError("This tool has been launched with the wrong number of arguments.");
                return false;
            }

            return true;
        }

        private bool IsSecurityEnabled()
        {
            if(!Security.IsEnabled)
            {
                Messaging.ShowError("Enhanced Security is not in use so no operation will be performed.");
                return false;
            }

            return true;
        }

        private IAsyncLookup GetOperation(string command)
        {
            // "/delete" resolves DeleteOperation, "/duplicate" resolves DuplicateOperation, and
            // any other command falls through to the exception.
            if(StringEqualityHelper.AreEqual(command, "/delete"))
            {
                return Container.Resolve<DeleteOperation>();
            }

            if(StringEqualityHelper.AreEqual(command, "/duplicate"))
            {
                return Container.Resolve<DuplicateOperation>();
            }

            throw new EndUserMessageException(StringConcatenator.ConcatThree("The operation ", command, " is not supported."), "NormeRex", ErrorState.LastException);
        }

        public void Dispose()
        {
            // The security client is disposed before the container it was resolved from.
            Security?.Dispose();
            Container?.Dispose();
        }
    }
}
