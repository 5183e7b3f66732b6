/*
 * Runs a launcher window that lists measurement protocols, refreshes them from a session, and
 * measures and exports the selected one. It then opens the exported file or starts the analysis
 * application with it, depending on the protocol's workflow. The saved settings object loaded at
 * construction is shared: refreshing and each protocol's configuration changes both write into it
 * and save it through the settings provider. Session progress flows into a nested reporter that
 * marshals status and errors onto a captured dispatcher, and its busy flag gates the start
 * command. The session is resolved and subscribed only the first time a command reads it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

using App;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

using NormeRex.Common;
using NormeRex.CommandLine.Desktop;
using NormeRex.Desktop.Nivo.Automation;
using NormeRex.Desktop.Nivo.Launcher.Configuration;
using NormeRex.Desktop.Nivo.Launcher.Models;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Notifications;

namespace NormeRex.Desktop.Nivo.Launcher.ViewModels
{
    public partial class MainWindowViewModel : ViewModelBase
    {
        #region Fields
        private readonly IDependencyContainer container;
        private readonly NivoLauncher content;
        private readonly INivoSettingsProvider settings;
        private readonly ObservableCollection<ProtocolViewModel> protocols;
        private ProtocolViewModel selectedProtocol;
        /// <summary>
        /// On first access to Value the factory resolves the session and subscribes the progress
        /// reporter to it, storing that subscription in progressSubscription.
        /// </summary>
        private readonly Lazy<Session> session;
        private readonly StatusProgressReporter progress;
        private IDisposable progressSubscription;
        private readonly RelayCommand refreshCommand;
        private readonly RelayCommand startMeasurementsCommand;
        private readonly RelayCommand closeCommand;
        #endregion Fields

        #region Constructors
        public MainWindowViewModel(IDependencyContainer container)
        {
            this.container = container;
            settings = container.Resolve<INivoSettingsProvider>();
            content = settings.Load();
            // The first list comes only from saved measurement entries, so protocols appear
            // without the session being resolved.
            protocols = new ObservableCollection<ProtocolViewModel>(GetConfigurableProtocols());
            // Every protocol's configuration edits are written back into the saved settings
            // through OnConfigurationChanged.
            protocols.ForEach(p => p.ConfigurationChanged += OnConfigurationChanged);
            progress = container.Resolve<StatusProgressReporter>();
            session = new Lazy<Session>(() =>
            {
                var s = container.Resolve<Session>();
                progressSubscription = s.Subscribe(progress);
                return s;
            });
            refreshCommand = new RelayCommand(
                execute: async () =>
                {
                    EnhancedSecurity.AddAuditTrailEntryOperation("Nivo measurements", "Protocol names acquired.");
                    // The list is rebuilt only when reloading reports true; otherwise the current
                    // protocols and selection stay as they were.
                    if (await session.Value.ReloadProtocols())
                    {
                        // Handlers are detached before clearing so discarded view models no longer
                        // write into the settings.
                        protocols.ForEach(p => p.ConfigurationChanged -= OnConfigurationChanged);
                        protocols.Clear();
                        SelectedProtocol = null;
                        foreach (var protocol in session.Value.Protocols)
                        {
                            var addedViewModel = new ProtocolViewModel(AssayData, protocol);
                            // Saved configuration is matched to the protocol by name, ignoring
                            // case; a protocol with no match keeps the defaults its constructor
                            // gives it.
                            var configuration = content.Measurement.FirstOrDefault(_ => string.Equals(_.Name, addedViewModel.Name, StringComparison.OrdinalIgnoreCase));
                            
                            if(configuration != null)
                            {
                                addedViewModel.ApplyConfig(configuration);
                            }

                            addedViewModel.ConfigurationChanged += OnConfigurationChanged;
                            protocols.Add(addedViewModel);
                        }
                        RaisePropertyChanged(() => HasProtocols);
                        // The saved array is replaced by the reloaded protocols' configurations,
                        // so entries for protocols the session no longer reports are dropped from
                        // the settings.
                        content.Measurement = Protocols.Select(_ => _.GetConfiguration()).ToArray();
                        settings.Save(content);
                    }
                },
                keepTargetAlive: true);
            startMeasurementsCommand = new RelayCommand(
                execute: async () =>
                {
                    // A validation failure goes to the reporter's OnError, which clears the busy
                    // state and shows the "could not be started" message for configuration
                    // exceptions.
                    var exception = ValidateProtocolSelected();

                    if (exception != null)
                    {
                        progress.OnError(exception);
                    }
                    else
                    {
                        // Held in a local so every later step, including those after the await,
                        // uses the same protocol even if the selection changes meanwhile.
                        var selected = SelectedProtocol;
                        EnhancedSecurity.AddAuditTrailEntryOperation("Nivo measurements", $"{selected.Name} measurements started.");
                        var path = await session.Value.MeasureAndExport(selected.Name);
                        // If no file exists at the returned path, nothing more happens: no audit
                        // entry, certificate or launch.
                        if (File.Exists(path))
                        {
                            EnhancedSecurity.AddAuditTrailEntryOperation("Nivo measurements", $"{selected.Name} measurements exported to {path}.");

                            // The certificate is generated before the workflow step, so whatever
                            // is opened or launched next is the already certified file.
                            if (EnhancedSecurity.IsEnabled)
                            {
                                container.Resolve<ICertificateGenerator>()
                                    .GenerateCertificate(path);
                                EnhancedSecurity.AddAuditTrailEntryOperation("Nivo measurements", $"Exported file {path} certified.");
                            }

                            // Only these three workflow values act on the file; any other value
                            // leaves it exported and untouched.
                            switch (selected.GetWorkflow())
                            {
                                case Workflow.MeasureAndExport:
                                    Process.Start(path);
                                    break;
                                case Workflow.LaunchProtocol:
                                    // A protocol launch passes both the selected package path and
                                    // the raw data file, while the wizard launch below passes only
                                    // the raw data file.
                                    var launchParameters = new AnalysisLaunchParameters
                                    {
                                        AssayPackageFilePath = selected.NormeRexProtocolPath,
                                        RawDataFilePath = path
                                    };
                                    var launchArguments = AnalysisArgumentsOperations.Serialize(launchParameters);
                                    Process.Start(Locations.AnalysisAppPath, launchArguments);
                                    PopupNotificationService.Show($"Launching {selected.NormeRexProtocolName}...", "Launching Protocol", NormeRex.PlugIns.Notifications.NotificationType.Information);
                                    break;
                                case Workflow.LaunchNPW:
                                    var launchNPWParameters = new AnalysisLaunchParameters
                                    {
                                        RawDataFilePath = path
                                    };
                                    var launchNPWArguments = this.AnalysisArgumentsOperations.Serialize(launchNPWParameters);
                                    Process.Start(Locations.AnalysisAppPath, launchNPWArguments);
                                    PopupNotificationService.Show($"Launching New Protocol Wizard...", "New Protocol", NormeRex.PlugIns.Notifications.NotificationType.Information);
                                    break;
                            }
                        }
                    }
                },
                canExecute: () => CanStartMeasurements(),
                keepTargetAlive: true);
            closeCommand = new RelayCommand(
                execute: () => container.Resolve<MainWindow2>().Close());
        }
        #endregion Constructors

        #region Properties
        public IEnumerable<ProtocolViewModel> Protocols => protocols;
        public bool HasProtocols => protocols.Any();

        public ProtocolViewModel SelectedProtocol
        {
            get => selectedProtocol;
            private set
            {
                // Reference equality is used, and the index notification is raised too because
                // SelectedProtocolIndex is computed from the selection.
                if (!ReferenceEquals(selectedProtocol, value))
                {
                    selectedProtocol = value;
                    RaisePropertyChanged(() => SelectedProtocol);
                    RaisePropertyChanged(() => SelectedProtocolIndex);
                }
            }
        }

        public int SelectedProtocolIndex
        {
            // Gives -1 when nothing is selected.
            get => protocols.IndexOf(SelectedProtocol);
            set
            {
                // Out-of-range values, including -1, are ignored, so the index setter can never
                // clear the selection; only a refresh sets it to null.
                if (value > -1 && value < protocols.Count)
                {
                    SelectedProtocol = protocols[value];
                }
            }
        }

        public IVisualProgressReporter ProgressReporter => progress;
        #endregion Properties

        #region Private Properties
        /// <summary>
        /// These helpers resolve from the container on every access rather than caching the
        /// instance.
        /// </summary>
        private ISecurityManagerClient EnhancedSecurity => container.Resolve<ISecurityManagerClient>();
        private INotificationService PopupNotificationService => container.Resolve<INotificationService>();
        private AnalysisArgumentsOperations AnalysisArgumentsOperations => container.Resolve<AnalysisArgumentsOperations>();
        private INormeRexDesktopLocations Locations => container.Resolve<INormeRexDesktopLocations>();

        private IAssayData AssayData => container.Resolve<IAssayData>();
        #endregion Private Properties

        #region Commands
        public RelayCommand RefreshCommand => refreshCommand;
        public RelayCommand StartMeasurementsCommand => startMeasurementsCommand;
        public RelayCommand CloseCommand => closeCommand;
        #endregion Commands

        #region Private Methods
        /// <summary>
        /// The sequence is lazy and is enumerated once, by the ObservableCollection constructor.
        /// </summary>
        private IEnumerable<ProtocolViewModel> GetConfigurableProtocols()
            => content.Measurement.Select(m => { var p = new ProtocolViewModel(AssayData, m.Name); p.ApplyConfig(m); return p; });

        private bool CanStartMeasurements() => !progress.IsBusy;

        private void OnConfigurationChanged(object sender, NivoLauncherMeasurement e)
        {
            // Counts entries before the first one whose name equals the changed one, using an
            // ordinal, case-sensitive comparison. For names A, B, C and a change to B, TakeWhile
            // yields only A, so count is 1 and index 1 is replaced. With no match count equals
            // Length, nothing is replaced, but the settings are still saved.
            var count = content.Measurement.TakeWhile(_ => _.Name != e.Name).Count();
            if (count < content.Measurement.Length)
            {
                content.Measurement[count] = e;
            }
            settings.Save(content);
        }

        /// <summary>
        /// Returns the exception instead of throwing so the caller can hand it to the reporter,
        /// which chooses the message box text by exception type.
        /// </summary>
        private Exception ValidateProtocolSelected()
        {
            if (SelectedProtocol is null)
            {
                return new NivoConfigurationException("Select a protocol to start.");
            }
            else if (SelectedProtocol.IsLaunchProtocol)
            {
                if (string.IsNullOrEmpty(SelectedProtocol.NormeRexProtocolPath))
                {
                    return new NivoConfigurationException("Choose a valid NormeRex protocol to start.");
                }
            }
            return null;
        }
        #endregion Private Methods
        #region Implementation

        /// <summary>
        /// Serves both as the visual progress reporter bound by the window and as the observer the
        /// session reports status messages to.
        /// </summary>
        private class StatusProgressReporter : ViewModelBase, IVisualProgressReporter, System.IObserver<StatusMessage>
        {
            private readonly IMessageBoxManager messageBoxManager;
            private readonly Dispatcher dispatcher;
            private bool isBusy;
            private string status;

            public StatusProgressReporter(IMessageBoxManager messageBoxManager)
            {
                this.messageBoxManager = messageBoxManager ?? throw new ArgumentNullException(nameof(messageBoxManager));
                // Captures the dispatcher of the constructing thread; all later updates, except
                // those in design mode, are queued onto it.
                dispatcher = Dispatcher.CurrentDispatcher;
            }

            public bool IsBusy
            {
                get => isBusy;
                private set
                {
                    if(isBusy != value)
                    {
                        isBusy = value;
                        // Leaving the busy state clears the status text so no stale message
                        // remains.
                        if (!value)
                        {
                            Status = "";
                        }
                        RaisePropertyChanged(() => IsBusy);
                    }
                }
            }
            public string Status
            {
                get => status;
                private set
                {
                    if (!Equals(status, value))
                    {
                        status = value;
                        RaisePropertyChanged(() => Status);
                    }
                }
            }

            public void OnNext(StatusMessage value)
            {
                // In design mode the properties are set directly, without going through the
                // dispatcher.
                if (IsInDesignMode)
                {
                    this.IsBusy = true;
                    Status = value.Status;
                }
                else
                {
                    // InvokeAsync is not awaited, so OnNext returns at once and the updates run
                    // later on the dispatcher thread, which lets the session report from any
                    // thread.
                    _ = dispatcher.InvokeAsync(() =>
                    {
                        if (!IsBusy)
                        {
                            this.IsBusy = true;
                        }
                        Status = value.Status;
                    });
                }
            }
            public void OnError(Exception error)
            {
                // Busy is cleared before the message box so the start command is enabled again
                // after any failure. Configuration and execution exceptions show their own
                // message; any other exception shows a generic text that points to the log file.
                _ = dispatcher.InvokeAsync(() =>
                {
                    IsBusy = false;
                    if (error is NivoConfigurationException)
                    {
                        messageBoxManager.Show(
                            $"Nivo processing could not be started. {error.Message}",
                            title: "Nivo Launcher",
                            button: MessageBoxButton.OK,
                            icon: MessageBoxImage.Error);
                    }
                    else if (error is NivoExecutionException)
                    {
                        messageBoxManager.Show(
                            $"Nivo processing has failed: {error.Message}",
                            title: "Nivo Launcher",
                            button: MessageBoxButton.OK,
                            icon: MessageBoxImage.Error);
                    }
                    else
                    {
                        messageBoxManager.Show(
                            "Nivo processing has failed. See error details in a log file.",
                            title: "Nivo Launcher",
                            button: MessageBoxButton.OK,
                            icon: MessageBoxImage.Error);
                    }
                });
            }
            /// <summary>
            /// Completion only clears the busy state; no message is shown.
            /// </summary>
            public void OnCompleted()
                => _ = dispatcher.InvokeAsync(() => IsBusy = false);
        }
        #endregion Implementation
    }
}
