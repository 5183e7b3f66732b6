/*
 * Runs the security client on its own background STA thread with a dispatcher message loop. The
 * constructor starts that thread, which sets up the client, captures the thread's dispatcher and
 * pumps it. Unhandled dispatcher exceptions are logged, raised through OnException and end the
 * loop. Dispose shuts that dispatcher down and waits for the thread.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Shared;
using NormeRex.Security.Common;

namespace NormeRex.Desktop.Security.AuthenticationController
{
    public class BackgroundSecurityClient : IDisposable
    {
        private readonly Thread _securityThread;
        private Dispatcher _dispatcher;

        #region Events

        public event Action OnException;

        #endregion

        public BackgroundSecurityClient()
        {
            _securityThread = new Thread(Initialize)
                                  {
                                      IsBackground = true,
                                  };
            // The apartment state must be set before Start.
            _securityThread.SetApartmentState(ApartmentState.STA);

            _securityThread.Start();
        }


        private void Initialize()
        {
            EnhancedSecurity.InjectBuilder(SecurityManagerClient.AuthenticationControllerProvider);
            var client = EnhancedSecurity.Client;

            _dispatcher = Dispatcher.CurrentDispatcher;
            _dispatcher.UnhandledException += (sender, args) =>
                {
                    Logger.Write.Error(args.Exception);
                    // Marked handled so the dispatcher does not rethrow it.
                    args.Handled = true;
                    if (OnException != null)
                        OnException();

                    _dispatcher.InvokeShutdown();
                };

            if (client.IsEnabled)
            {
                // Run blocks until InvokeShutdown. A disabled client or a failed Initialize lets
                // the thread end at once.
                if (client.Initialize(Dispatcher.CurrentDispatcher))
                    Dispatcher.Run();
            }
        }

        public void Dispose()
        {
            Close();
        }

        void Close()
        {
            if (_securityThread == null)
                return;

            var dispatcher = _dispatcher;
            if (dispatcher != null)
                dispatcher.InvokeShutdown();

            // Blocks until Initialize returns on the worker thread.
            _securityThread.Join();
        }
    }
}
