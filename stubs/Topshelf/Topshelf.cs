// Stand-in for the Topshelf service host (not served): only the members our code uses. HostFactory.Run runs the
// service in the console (construct, start, wait for Ctrl+C, stop); it installs and registers nothing with Windows.
using System;
using System.Threading;
using Topshelf.Runtime;
using Topshelf.Runtime.Windows;

namespace Topshelf
{
    public enum TopshelfExitCode
    {
        Ok = 0,
        ServiceControlRequestFailed = 1064,
        AbnormalExit = 1067,
    }

    public enum SessionChangeReasonCode
    {
        ConsoleConnect = 1,
        ConsoleDisconnect = 2,
        RemoteConnect = 3,
        RemoteDisconnect = 4,
        SessionLogon = 5,
        SessionLogoff = 6,
        SessionLock = 7,
        SessionUnlock = 8,
        SessionRemoteControl = 9,
    }

    public enum PowerEventCode
    {
        QuerySuspend = 0,
        QuerySuspendFailed = 2,
        Suspend = 4,
        ResumeCritical = 6,
        ResumeSuspend = 7,
        BatteryLow = 9,
        PowerStatusChange = 10,
        OemEvent = 11,
        ResumeAutomatic = 18,
    }

    public interface SessionChangedArguments
    {
        SessionChangeReasonCode ReasonCode { get; }
        int SessionId { get; }
    }

    public interface PowerEventArguments
    {
        PowerEventCode EventCode { get; }
    }

    public class ServiceRecoveryConfigurator
    {
        public int ResetPeriodDays { get; private set; }
        public System.Collections.Generic.List<int> RestartDelaysInMinutes { get; } = new System.Collections.Generic.List<int>();

        public ServiceRecoveryConfigurator RestartService(int delayInMinutes)
        {
            RestartDelaysInMinutes.Add(delayInMinutes);
            return this;
        }

        public ServiceRecoveryConfigurator SetResetPeriod(int days)
        {
            ResetPeriodDays = days;
            return this;
        }
    }

    public class ServiceConfigurator<T> where T : class
    {
        internal Func<HostSettings, T> Factory;
        internal Action<T> Started;
        internal Action<T> Stopped;
        internal Action<T, SessionChangedArguments> SessionChanged;
        internal Func<T, PowerEventArguments, bool> PowerEvent;

        public void ConstructUsing(Func<HostSettings, T> factory) => Factory = factory;
        public void WhenStarted(Action<T> start) => Started = start;
        public void WhenStopped(Action<T> stop) => Stopped = stop;
        public void WhenSessionChanged(Action<T, SessionChangedArguments> sessionChanged) => SessionChanged = sessionChanged;
        public void WhenPowerEvent(Func<T, PowerEventArguments, bool> powerEvent) => PowerEvent = powerEvent;
    }

    public class HostConfigurator
    {
        internal readonly WindowsHostSettings Settings = new WindowsHostSettings();
        internal Func<TopshelfExitCode> Runner;

        public void Service<T>(Action<ServiceConfigurator<T>> configure) where T : class
        {
            var service = new ServiceConfigurator<T>();
            configure(service);
            Runner = () =>
            {
                var instance = service.Factory(Settings);
                service.Started?.Invoke(instance);
                using (var stop = new ManualResetEvent(false))
                {
                    Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                    Console.WriteLine("{0} is running; press Ctrl+C to stop.", Settings.ServiceName);
                    stop.WaitOne();
                }
                service.Stopped?.Invoke(instance);
                (instance as IDisposable)?.Dispose();
                return TopshelfExitCode.Ok;
            };
        }

        public void RunAsLocalSystem() { }
        public void StartAutomatically() { }
        public void SetDescription(string description) => Settings.Description = description;
        public void SetDisplayName(string displayName) => Settings.DisplayName = displayName;
        public void SetServiceName(string serviceName) => Settings.ServiceName = serviceName;
        public void EnableSessionChanged() => Settings.CanSessionChanged = true;
        public void EnableServiceRecovery(Action<ServiceRecoveryConfigurator> configure) => configure(new ServiceRecoveryConfigurator());
    }

    public static class HostFactory
    {
        public static TopshelfExitCode Run(Action<HostConfigurator> configure)
        {
            var host = new HostConfigurator();
            configure(host);
            return host.Runner?.Invoke() ?? TopshelfExitCode.AbnormalExit;
        }
    }
}

namespace Topshelf.Runtime
{
    public interface HostSettings
    {
        string ServiceName { get; }
        string DisplayName { get; }
        string Description { get; }
    }
}

namespace Topshelf.Runtime.Windows
{
    public class WindowsHostSettings : HostSettings
    {
        public string ServiceName { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public bool CanSessionChanged { get; set; }
        public bool CanHandlePowerEvent { get; set; }
    }
}
