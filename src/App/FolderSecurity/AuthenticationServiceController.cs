/*
 * Starts and stops a fixed Windows service and waits up to ten seconds for it to reach the target
 * state. Any exception from the service calls is logged and then replaced by a plain Exception, so
 * callers see one failure type either way.
 */
using System;
using System.ServiceProcess;
using NormeRex.PlugIns.Logging;

namespace App.FolderSecurity
{
    internal class AuthenticationServiceController
    {
        private const string serviceName = "NormeRex.Security.SyncService";

        /// <summary>
        /// The same timeout limits both the start and the stop wait.
        /// </summary>
        private static readonly TimeSpan waitTimeout = TimeSpan.FromSeconds(10);

        private readonly ILog log;

        public AuthenticationServiceController(ILog log)
        {
            this.log = log ?? throw new ArgumentNullException(nameof(log));
        }

        private ILog Log => log;

        public void StartService()
        {
            Log.Debug(nameof(AuthenticationServiceController) + ".Start()");

            try
            {
                var service = new ServiceController(serviceName);
                service.Start();
                // WaitForStatus refreshes Status and throws if the timeout passes first, and that
                // exception lands in the catch below.
                service.WaitForStatus(ServiceControllerStatus.Running, waitTimeout);
                if (service.Status == ServiceControllerStatus.Running)
                    return;
            }
            catch (Exception ex)
            {
                Log.Error("Problem occurred while starting the authentication service.", ex);
            }

            // Reached after a logged exception or when the service is not running after the wait.
            throw new Exception("Failed to start the authentication service.");
        }

        public void StopService()
        {
            Log.Debug(nameof(AuthenticationServiceController) + ".Stop()");

            try
            {
                var service = new ServiceController(serviceName);
                var serviceStatus = service.Status;
                // Stop is only sent from Running or StartPending; in any other state the method
                // just waits, so a service that is already stopped returns at once.
                switch (serviceStatus)
                {
                    case ServiceControllerStatus.Running:
                    case ServiceControllerStatus.StartPending:
                        service.Stop();
                        break;
                }

                service.WaitForStatus(ServiceControllerStatus.Stopped, waitTimeout);
                if (service.Status == ServiceControllerStatus.Stopped)
                    return;
            }
            catch (Exception ex)
            {
                Log.Error("Problem occurred while stopping the authentication service.", ex);
            }

            throw new Exception(
                "Failed to stop the authentication service. Try doing it manually or contact support.");
        }
    }
}
