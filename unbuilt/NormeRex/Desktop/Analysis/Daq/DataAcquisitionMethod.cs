/*
 * Presents one acquisition method from a protocol's data model as a bindable view model, with a
 * list of selectable configurations and start, stop and configure commands. The constructor reads
 * the model's flags and builds the configuration list, adding a "New..." placeholder at the end
 * when configuring is enabled. InitializeImplementation must run before the start or stop commands
 * execute, because it creates the AssayDaqImplementation they call. That implementation's
 * data-updated and reset events trigger a recalculation through the environment callback and raise
 * CalculationRequested. GetDataModel writes the edited list back into the model, leaving the
 * placeholder out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.Common;
using NormeRex.Common.Desktop.Notifications;
using NormeRex.Common.Desktop.Saam;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.Desktop.MantaIntegration;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Shared;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Action = System.Action;


namespace NormeRex.Desktop.Analysis.Daq
{
    /// <summary>
    /// Represents a single data acquisition method within a protocol.
    /// </summary>
    public class DataAcquisitionMethod : ViewModelBase
    {
        /// <summary>
        /// Model types that count as automated; the constructor sets IsAutomated when the model's
        /// Type is one of these three.
        /// </summary>
        private static readonly AssayDaqType[] _AutomatedMethods = new[]
        {
            AssayDaqType.MantaElement2X,
            AssayDaqType.PluginAutomate,
            AssayDaqType.Demo
        };

        #region Fields

        /// <summary>
        /// Created by InitializeImplementation and replaced on each later call; stays null until
        /// then.
        /// </summary>
        private AssayDaqImplementation _DaqImplementation;

        /// <summary>
        /// Placeholder entry that stands for "create a new configuration"; it exists only when
        /// configuring is enabled and is null otherwise.
        /// </summary>
        private readonly AssayDaqConfiguration _NewConfiguration;
        private readonly AssayDaq _DataModel;

        private string _SourceFileName;
        private bool _IsAutomated;
        private bool _IsConfiguringRequired;
        private bool _IsConfiguringEnabled;
        /// <summary>
        /// Replaced in the constructor by a copy of the model's configurations, so this
        /// initializer's instance is never used.
        /// </summary>
        private readonly ObservableCollection<AssayDaqConfiguration> _Configurations = new ObservableCollection<AssayDaqConfiguration>();
        private AssayDaqConfiguration _SelectedConfiguration;
        private bool _HasSeveralConfigurations;

        private bool _IsRunning;

        /// <summary>
        /// Set by InitializeImplementation; the event handlers skip the calculate call while it is
        /// null.
        /// </summary>
        private NormeRex.Desktop.Analysis.Models.DaqMethodEnvironmentCallback _Callback;
        /// <summary>
        /// When true, the handlers skip the callback's Calculate and the permission check but still
        /// raise CalculationRequested, and the value is passed to the implementation's Start.
        /// </summary>
        private bool _TestMode = false;

        #endregion Fields

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="DataAcquisitionMethod"/> class.
        /// </summary>
        /// <param name="daq">The data model.</param>
        /// <param name="sourceFileName">Full path to the source file (if any).</param>
        public DataAcquisitionMethod(AssayDaq daq, string sourceFileName)
        {
            // Assigned before the null check, so it is set even when the constructor then throws.
            SourceFileName = sourceFileName;
            if (daq == null)
                throw new ArgumentNullException("daq");
            _DataModel = daq;
            // The commands must exist before SelectedConfiguration is assigned below, because its
            // setter calls StartCommand.RaiseCanExecuteChanged.
            StartCommand = new RelayCommand(CmdStart, CanStart);
            StopCommand = new RelayCommand(CmdStop);
            ConfigureCommand = new RelayCommand(CmdConfigure, CanConfigure);

            IsAutomated = _AutomatedMethods.Contains(_DataModel.Type);

            // A flag counts only when its Specified companion is also true; an unspecified flag
            // reads as false.
            IsConfiguringRequired = _DataModel.RequiresConfigSpecified && _DataModel.RequiresConfig;
            IsConfiguringEnabled = _DataModel.EnableConfigSpecified && _DataModel.EnableConfig;
            // A model that requires configuring but does not allow it can never become startable,
            // so it is rejected as invalid.
            if (IsConfiguringRequired && (!IsConfiguringEnabled))
                throw new InvalidDaqXmlException();

            // A null configuration array becomes an empty list. For example, two stored
            // configurations A and B with configuring enabled give [A, B, New...].
            _Configurations = new ObservableCollection<AssayDaqConfiguration>(daq.Configurations ?? new AssayDaqConfiguration[0]);
            if (IsConfiguringEnabled)
            {
                _NewConfiguration = new AssayDaqConfiguration { Description = "New..." };
                _Configurations.Add(_NewConfiguration);
            }
            // With configuring enabled and nothing stored, the list holds only the placeholder, so
            // this is false.
            HasSeveralConfigurations = _Configurations.Count > 1;

            // Selects the first entry, which is the placeholder when no configurations are stored;
            // this is null when the list is empty.
            SelectedConfiguration = _Configurations.FirstOrDefault();
        }

        #endregion  ctor

        #region Props

        /// <summary>
        /// The name of this acquisition method.
        /// </summary>
        public string Name
        {
            get { return _DataModel.Name; }
        }

        /// <summary>
        /// Gets the full path to file the specification of this acquisition method was loaded from.
        /// </summary>
        public string SourceFileName
        {
            get { return _SourceFileName; }
            private set { _SourceFileName = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this method is automated.
        /// </summary>
        public bool IsAutomated
        {
            get { return _IsAutomated; }
            private set { _IsAutomated = value; }
        }

        /// <summary>
        /// Gets a value indicating whether configuring is required to use this data acquisition method.
        /// </summary>
        public bool IsConfiguringRequired
        {
            get { return _IsConfiguringRequired; }
            private set { _IsConfiguringRequired = value; }
        }

        /// <summary>
        /// Gets a value indicating whether configuring of this data acquisition method is allowed.
        /// </summary>
        public bool IsConfiguringEnabled
        {
            get { return _IsConfiguringEnabled; }
            private set { _IsConfiguringEnabled = value; }
        }

        /// <summary>
        /// Gets the collection of configurations available for selection.
        /// </summary>
        public IEnumerable<AssayDaqConfiguration> Configurations
        {
            get { return _Configurations; }
        }

        /// <summary>
        /// Gets or sets the selected configuration.
        /// </summary>
        public AssayDaqConfiguration SelectedConfiguration
        {
            get { return _SelectedConfiguration; }
            private set
            {
                _SelectedConfiguration = value;
                // Only the index change is raised, for views that bind to the index.
                RaisePropertyChanged(() => SelectedConfigurationIndex);
                StartCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets or sets the selected configuration index.
        /// </summary>
        public int SelectedConfigurationIndex
        {
            get
            {
                // Returns -1 when nothing is selected.
                return _Configurations.IndexOf(SelectedConfiguration);
            }
            set
            {
                // Out-of-range values, including -1, are ignored and the selection stays as it
                // was.
                if (value > -1 && value < _Configurations.Count)
                    SelectedConfiguration = _Configurations[value];
            }
        }

        /// <summary>
        /// Gets a value indicating whether there is more then one configuration available.
        /// </summary>
        public bool HasSeveralConfigurations
        {
            get { return _HasSeveralConfigurations; }
            private set
            {
                // Raises a notification only when the value actually changes.
                if (_HasSeveralConfigurations == value) return;
                _HasSeveralConfigurations = value;
                RaisePropertyChanged("HasSeveralConfigurations");
            }
        }

        /// <summary>
        /// Gets a value indicating whether getting data from source is running.
        /// </summary>
        public bool IsRunning
        {
            get { return _IsRunning; }
            private set
            {
                if (_IsRunning == value) return;
                _IsRunning = value;
                RaisePropertyChanged("IsRunning");
                // IsRawDataEditable depends on IsRunning, so its notification is raised here too.
                RaisePropertyChanged("IsRawDataEditable");
                StartCommand.RaiseCanExecuteChanged();
                StopCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets a value indicating whether raw data is editable.
        /// </summary>
        public bool IsRawDataEditable
        {
            // Editing is blocked only while acquisition runs, unless AllowManualData permits it.
            get { return AllowManualData || !IsRunning; }
        }

        /// <summary>
        /// Gets a value indicating whether calculation messages should be suppressed.
        /// </summary>
        public bool TestMode
        {
            get { return _TestMode; }
            set { _TestMode = value; }
        }

        /// <summary>
        /// Gets the command that starts getting the data from source.
        /// </summary>
        public RelayCommand StartCommand { get; private set; }

        /// <summary>
        /// Gets the command that stops getting the data from source.
        /// </summary>
        public RelayCommand StopCommand { get; private set; }

        /// <summary>
        /// Gets the command that configures this method.
        /// </summary>
        public RelayCommand ConfigureCommand { get; private set; }

        /// <summary>
        /// Gets or sets a value that determines whether manual data updates are allowed whilst data acquisition is running.
        /// </summary>
        public bool AllowManualData { get; set; } = false;


        #endregion Props

        #region Events

        /// <summary>
        /// Occurs when data acquisition needs to trigger a calculation.
        /// </summary>
        public event Action<DataAcquisitionMethod, int, uint, int, bool> CalculationRequested;
        /// <summary>
        /// Arguments are forwarded in order: sender, container index, measurement count, frame, and
        /// whether to recalculate all frames.
        /// </summary>
        private void OnCalculationRequested(int containerIndex, uint measurementsCount, int frame, bool calculateFrames)
        {
            if (CalculationRequested != null)
            {
                CalculationRequested(this, containerIndex, measurementsCount, frame, calculateFrames);
            }
        }

        #endregion Events

        #region Command implementations

        /// <summary>
        /// When configuring is required, a real configuration must be selected, not null and not
        /// the placeholder. Otherwise starting is allowed even with no selection.
        /// </summary>
        private bool CanStart()
        {
            if (IsRunning)
                return false;
            if (IsConfiguringRequired)
            {
                return (SelectedConfiguration != null) && (SelectedConfiguration != _NewConfiguration);
            }
            return true;
        }

        /// <summary>
        /// Uses the Manta2X processor for every model type and passes it the model's Manta2xData.
        /// Any exception, including a failure to load the processor, is logged and shown as a popup
        /// instead of being rethrown.
        /// </summary>
        private void CmdConfigure()
        {
            try
            {
                IDaqConfigurationProcessor configurationProcessor = new Manta2XHldProcessor();
                var data = _DataModel.Manta2xData;
                // While configuring is enabled the list always holds the placeholder, so the
                // selection is non-null here.
                if (SelectedConfiguration != _NewConfiguration)
                    EditConfiguration(configurationProcessor, data);
                else
                    CreateConfiguration(configurationProcessor, data);
            }
            catch (Exception err)
            {
                Logger.Write.Error("Failed to configure data acquisition for " + _DataModel.Manta2xData, err);
                PopupNotification.Show(
                    "The configuration plugIn could not be loaded.",
                    "NormeRex",NotificationType.Error,NotificationPriority.High);
            }
        }

        /// <summary>
        /// If the processor returns false, for example because the dialog was cancelled, nothing is
        /// added.
        /// </summary>
        private void CreateConfiguration(IDaqConfigurationProcessor configurationProcessor, string data)
        {
            byte[] settings;
            string configurationName;
            if (!configurationProcessor.CreateAndEditNewConfiguration(0, data, out settings, out configurationName)) return;

            var config = new AssayDaqConfiguration
            {
                Description = configurationName,
                Settings = Convert.ToBase64String(settings)
            };
            // InsertConfiguration selects the new entry by index, and the next line selects it
            // again directly.
            InsertConfiguration(config);
            SelectedConfiguration = config;
            Trace.WriteLine("New configuration created.");
        }

        /// <summary>
        /// Empty stored settings are passed as an empty byte array. The selected entry is changed
        /// in place only when the processor returns true.
        /// </summary>
        private void EditConfiguration(IDaqConfigurationProcessor configurationProcessor, string data)
        {
            byte[] settings = string.IsNullOrEmpty(SelectedConfiguration.Settings) ? new byte[0] : Convert.FromBase64String(SelectedConfiguration.Settings);
            string name = SelectedConfiguration.Description;
            if (!configurationProcessor.EditConfiguration(0, data, ref settings, ref name)) return;

            SelectedConfiguration.Settings = Convert.ToBase64String(settings);
            SelectedConfiguration.Description = name;
            Trace.WriteLine("Selected configuration updated.");
        }

        /// <summary>
        /// Inserts just before the placeholder, so the placeholder stays last. For [A, New...] the
        /// index is 1, the list becomes [A, C, New...], and index 1 now selects C.
        /// </summary>
        private void InsertConfiguration(AssayDaqConfiguration config)
        {
            // Without configuring there is no placeholder, so IndexOf would return -1 and there
            // would be no insertion point.
            if (!IsConfiguringEnabled)
                throw new InvalidOperationException("The method call is not allowed for the current object configuration.");
            int index = _Configurations.IndexOf(_NewConfiguration);
            _Configurations.Insert(index, config);
            SelectedConfiguration = _NewConfiguration;
            SelectedConfigurationIndex = index;
            HasSeveralConfigurations = _Configurations.Count > 1;
        }

        #endregion Command implementations

        #region Public methods


        /// <summary>
        /// Initializes this object attributes.
        /// </summary>
        /// <param name="callback">An object that can be used to get notifications that require richer environment.</param>
        public void InitializeImplementation(AssayProtocolDataHub dataHub, DaqMethodEnvironmentCallback callback)
        {
            // Stored before the null check, so a null argument leaves this field null before the
            // exception is thrown.
            _Callback = callback;
            if (callback == null)
                throw new ArgumentNullException("callback");

            // Detaches the previous implementation's events so that only the newest implementation
            // drives this object.
            if (_DaqImplementation != null)
            {
                _DaqImplementation.OnDataUpdated -= DaqImplementation_OnDataUpdated;
                _DaqImplementation.ResetRequired -= DaqImplementation_ResetRequired;
            }

            _DaqImplementation = new AssayDaqImplementation(_DataModel, dataHub, callback);

            _DaqImplementation.OnDataUpdated += DaqImplementation_OnDataUpdated;
            _DaqImplementation.ResetRequired += DaqImplementation_ResetRequired;
        }

        /// <summary>
        /// Gets the data model with the current configurations.
        /// </summary>
        public AssayDaq GetDataModel()
        {
            // The placeholder is left out. Except also keeps only the first of any entries it
            // treats as equal, and keeps the original order.
            _DataModel.Configurations = _Configurations.Except(new[] { _NewConfiguration }).ToArray();
            return _DataModel;
        }

        #endregion Public methods

        #region Implementation events

        private void DaqImplementation_OnDataUpdated(
            AssayDaqImplementation obj, uint measurementsCount, int frame)
        {
            // The permission check and the callback apply only outside test mode; test mode goes
            // straight to raising the event.
            if (!TestMode)
            {
                if (_Callback != null)
                {
                    // Without calculate permission a stop message is shown and the method returns
                    // before CalculationRequested is raised.
                    if (!EnhancedSecurity.CanPerformOperation(Operations.Calculate))
                    {
                        SaamProvider.DisplaySaam(SaamProvider.CanNotPerformCalculate, PlugIns.SaamMessageType.Stop, true, false,
                                                 String.Format("You do not have permission to perform this operation\n({0} {1}).",
                                                               Operations.Calculate.Def, Operations.Calculate.Op));
                        return;
                    }
                    _Callback.Calculate(false);
                }
            }
            // Reports the raw-data provider's current container, the measurement count and the
            // frame, with calculateFrames false.
            OnCalculationRequested(obj.RawDataProvider.CurrentContainer, measurementsCount, frame, false);
        }

        /// <summary>
        /// Within this class, this handler and a failed start are the only places that set
        /// IsRunning back to false.
        /// </summary>
        private void DaqImplementation_ResetRequired(AssayDaqImplementation obj)
        {
            IsRunning = false;
            if (!TestMode)
            {
                if (_Callback != null)
                {
                    _Callback.Calculate(true);
                }
            }

            // A reset reports zeros for container, count and frame, and sets calculateFrames true.
            OnCalculationRequested(0, 0, 0, true);
        }

        #endregion Implementation events

        #region Private methods

        private void CmdStart()
        {
            try
            {
                // Set before Start so CanStart reports false during the call; it is reverted only
                // when a DaqConfigurationException is caught.
                IsRunning = true;

                // Throws if InitializeImplementation has not been called, because the
                // implementation is still null.
                _DaqImplementation.Start(SelectedConfiguration, TestMode);
            }
            catch (DaqConfigurationException err)
            {
                IsRunning = false;
                Logger.Write.Error("Failed to start data acquisition for " + _DataModel.Manta2xData, err);
                PopupNotification.Show(
                    "Failed to start data acquisition.",
                    "NormeRex", NotificationType.Error, NotificationPriority.High);
            }
        }

        private void CmdStop()
        {
            try
            {
                // IsRunning is not cleared here; that happens when the implementation raises
                // ResetRequired.
                _DaqImplementation.Stop();
            }
            catch (DaqConfigurationException err)
            {
                Logger.Write.Error("Failed to stop data acquisition for " + _DataModel.Manta2xData, err);
                PopupNotification.Show(
                  "Failed to stop data acquisition.",
                  "NormeRex", NotificationType.Error, NotificationPriority.High);
            }
        }

        private bool CanConfigure()
        {
            // Fixed at construction, so the command never changes between enabled and disabled.
            return IsConfiguringEnabled;
        }

        #endregion Private methods
    }
}
