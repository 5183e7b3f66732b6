/*
 * Base for configuration detail panes, holding the selected item's config XML and keeping it in
 * step with the hub both ways. An edit arrives through the Config setter, is parsed into the hub
 * model, then goes to HandleConfigXmlUpdated for subclass auditing and checks. A save and a change
 * notification are raised next, while _suppressSaveConfig stops this instance reloading its own
 * change. Hub change and reload events, and SetIsReadOnly, pull the hub config back through
 * SetConfig. Title, multi-selection and read-only state are exposed for the view, and subclasses
 * supply titles, permissions and bindings.
 */
using System;
using System.Xml.Linq;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.EditorControl.Models;
using NormeRex.PlugIns;
using NormeRex.PlugIns.PropertyGrid;
using IDependencyContainer = NormeRex.PlugIns.IDependencyContainer;
using NormeRex.MatrixTransform.EditorControl.Helpers;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal abstract class ConfigurationViewModelBase : SourcedViewModelBase
    {
        #region Public Fields

        /// <summary>
        /// A plain field, so assigning it raises no change notification.
        /// </summary>
        public XDocument BindingsDocument;

        protected const string Configuration = "Configuration";
        /// <summary>
        /// Bindings file loaded when no item is selected.
        /// </summary>
        protected const string EmptyBindingsFileName = "NonSelected";
        /// <summary>
        /// Placeholder text that subclasses replace with the selected table index in bindings
        /// documents.
        /// </summary>
        protected const string DefaultIndexValue = "0";

        /// <summary>
        ///     The batch editing message template
        /// </summary>
        internal const string BatchMessageTemplate = "With more than one {0} selected, common properties across {1} are available for batch editing.";

        /// <summary>
        /// True only while OnConfigUpdated raises hub events, so HubOnConfigChanged skips reloading
        /// config this instance just wrote.
        /// </summary>
        protected bool _suppressSaveConfig;
        protected string _specifiedTitle;
        private string _config;
        private string _bindings;
        private bool _isConfigurationManagerVisible;

        /// <summary>
        ///     Event that raises when property editor controls' initialized status is changed
        /// </summary>
        public event EventHandler<bool> PropertyEditorControlsInitializedChanged;
        private bool _isPropertyEditorControlsInitialized;
        /// <summary>
        /// Copied from Hub.IsMultipleItemsUpdated on every SetConfig, before that flag may be
        /// cleared.
        /// </summary>
        private bool _shouldUpdateSource;
        private bool _isInReadOnlyState;

        /// <summary>
        /// Occurs when the details control is requested to focus on a property.
        /// </summary>
        public event PropertyActivationRequestDelegate PropertyActivationRequested;
        #endregion

        #region Constructors

        /// <summary>
        /// _config is seeded from the hub without notification; the three handlers attached here
        /// are detached in DisposeExecute.
        /// </summary>
        protected ConfigurationViewModelBase(IDependencyContainer container) : base(container)
        {
            _suppressSaveConfig = false;

            _config = Hub.ConfigXml;
            Hub.ConfigXmlChanged += HubOnConfigChanged;
            Hub.ConfigXmlReloaded += HubOnConfigReloaded;
            Hub.ExternalContextChanged += HubOnExternalContextChanged;
        }

        #endregion
        #region Public Methods
        public abstract string Title { get; }
        public abstract int SelectedTableIndex { get; set; }
        public abstract bool HasReadOnlyPermissions { get; }
        public bool IsTitleSpecified { get; set; }
        /// <summary>
        /// The getter goes through FormatSpecifiedTitle so subclasses can decorate the stored text;
        /// the setter stores it raw.
        /// </summary>
        public string SpecifiedTitle { get => FormatSpecifiedTitle(); set => _specifiedTitle = value; }
        public int[] SelectedIndexes { get; set; }

        public string Config
        {
            get => _config;
            set
            {
                // The value is stored silently first; OnConfigUpdated then pushes it to the hub
                // and may replace it with Hub.ConfigXml as re-read after parsing.
                SetConfig(value, true);
                OnConfigUpdated(value);
            }
        }

        public string Bindings
        {
            get => _bindings;
            set
            {
                _bindings = value;
                RaisePropertyChanged(() => Bindings);
            }
        }
        public IExternalContext ExternalContext => Hub.ExternalContext;

        public bool IsConfigurationManagerVisible
        {
            get => _isConfigurationManagerVisible;
            set
            {
                // Equal values return early, so no redundant PropertyChanged is raised.
                if (_isConfigurationManagerVisible == value) return;
                _isConfigurationManagerVisible = value;
                RaisePropertyChanged(() => IsConfigurationManagerVisible);
            }
        }

        public bool IsPropertyEditorControlsInitialized
        {
            get => _isPropertyEditorControlsInitialized;
            set
            {
                if (_isPropertyEditorControlsInitialized == value) return;
                _isPropertyEditorControlsInitialized = value;
                // Listeners of the dedicated event are called before PropertyChanged.
                PropertyEditorControlsInitializedChanged?.Invoke(this, value);
                RaisePropertyChanged(() => IsPropertyEditorControlsInitialized);
            }
        }

        public bool ShouldUpdateSource
        {
            get => _shouldUpdateSource;
            set
            {
                _shouldUpdateSource = value;
                // The field changes at once, but the notification goes through the dispatcher
                // helper so it is raised on the UI thread.
                DispatcherHelper.CheckBeginInvokeOnUI(()=>
                {
                    RaisePropertyChanged(() => ShouldUpdateSource);
                });
            }
        }
        public string SelectedItemName { get; set; }
        public string MultipleEditModeAdviseMessage { get; internal set; }
        public string MultipleEditModeAdviseMessageItemName { get; internal set; }
        public bool IsMultipleEditMode { get; internal set; }

        /// <summary>
        /// True if either the user lacks permission or the pane was put in read-only state.
        /// </summary>
        public bool IsReadOnly => HasReadOnlyPermissions || IsInReadOnlyState;

        public bool IsInReadOnlyState
        {
            get => _isInReadOnlyState;
            private set
            {
                if(_isInReadOnlyState == value) return;
                _isInReadOnlyState = value;
                RaisePropertyChanged(() => IsInReadOnlyState);
                // IsReadOnly is derived from this value, so its change is raised too.
                RaisePropertyChanged(()=> IsReadOnly);
            }
        }

        /// <summary>
        /// Raises the <see cref="PropertyActivationRequested"/> event.
        /// </summary>
        /// <param name="propertyName">Name of the requested property.</param>
        public void RaisePropertyActivationRequested(string propertyName)
        {
            PropertyActivationRequested?.Invoke(this, propertyName);
        }

        protected string GetSingleSelectionTitle()
        {
            return IsTitleSpecified ? SpecifiedTitle : GetGeneralTitle();
        }

        protected virtual string FormatSpecifiedTitle()
        {
            return _specifiedTitle;
        }

        #endregion

        #region IReadOnly Members
        public override void SetIsReadOnly(bool isReadOnly)
        {
            // Re-reading the hub config non-silently raises Config, so the view rebinds in the new
            // state.
            IsInReadOnlyState = isReadOnly;
            UpdateConfigFromDataHub();
        }
        #endregion

        private void HubOnExternalContextChanged(object sender, EventArgs eventArgs)
        {
            RaisePropertyChanged(() => ExternalContext);
        }

        /// <summary>
        /// Pushes an edited config back into the hub. An input equal to the hub config
        /// is dropped so no audit entry or save is raised without a change.
        /// </summary>
        private void OnConfigUpdated(string configXmlObj)
        {
            if (configXmlObj.Equals(Hub.ConfigXml, StringComparison.Ordinal))
                return;

            // The old model is captured before parsing so HandleConfigXmlUpdated can compare
            // before and after.
            var oldModel = Hub.Model;
            Hub.ParseConfigXml(configXmlObj);
            HandleConfigXmlUpdated(oldModel);
            // Silent unless a multi-item update is pending, since the view already holds the
            // edited text.
            SetConfig(Hub.ConfigXml, true);

            // The flag covers both raises, so HubOnConfigChanged ignores the change event this
            // instance causes.
            _suppressSaveConfig = true;
            Hub.RaiseSaveRequested();
            Hub.RaiseConfigXmlChanged();
            _suppressSaveConfig = false;
        }

        protected abstract string GetGeneralTitle();
        protected abstract string GetMultiSelectedTitle();
        protected abstract void HandleConfigXmlUpdated(MatrixTransformAnalysis oldModel);
        protected void UpdateConfigurationManagerVisibility(int index)
        {
            // -1 hides the configuration manager; any index of 0 or more shows it.
            IsConfigurationManagerVisible = index > -1;
        }

        #region Internal
        internal void RaiseHeaderPropertiesChanged()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(()=>
            {
                // A null SelectedIndexes counts as zero; only two or more selected items enter
                // multi-edit mode.
                if ((SelectedIndexes?.Length ?? 0) > 1)
                {
                    RaisePropertyChanged(()=> SelectedItemName);
                    // IsMultipleEditMode has no notifying setter, so its change is raised
                    // explicitly below.
                    IsMultipleEditMode = true;
                }
                else
                {
                    IsMultipleEditMode = false;
                }

                RaisePropertyChanged(() => Title);
                RaisePropertyChanged(() => IsMultipleEditMode);
            });
        }
        #endregion

        #region Private
        private void HubOnConfigChanged(object sender, EventArgs e)
        {
            if (_suppressSaveConfig) return;

            UpdateConfigFromDataHub();
        }

        private void HubOnConfigReloaded(object sender, EventArgs e)
        {
            // The selection is reset to none (-1) before the reloaded config is read.
            SelectedTableIndex = -1;
            UpdateConfigFromDataHub();
        }

        private void UpdateConfigFromDataHub()
        {
            SetConfig(Hub.ConfigXml);
        }

        /// <summary>
        /// Traces: silent with no multi-item update only stores the text; non-silent, or any
        /// pending multi-item update, raises Config and clears the hub flag, after
        /// ShouldUpdateSource has copied it.
        /// </summary>
        private void SetConfig(string configXml, bool silentMode = false)
        {
            ShouldUpdateSource = Hub.IsMultipleItemsUpdated;
            _config = configXml;
            if (!silentMode || Hub.IsMultipleItemsUpdated)
            {
                Hub.IsMultipleItemsUpdated = false;
                RaisePropertyChanged(() => Config);
            }
        }

        /// <summary>
        /// Detaches the handlers attached in the constructor.
        /// </summary>
        protected override void DisposeExecute()
        {
            Hub.ConfigXmlChanged -= HubOnConfigChanged;
            Hub.ConfigXmlReloaded -= HubOnConfigReloaded;
            Hub.ExternalContextChanged -= HubOnExternalContextChanged;
        }
        #endregion
        #region Abstract Bindings Update Methods

        /// <summary>
        /// Implementations rebuild the bindings document for the current selection and assign it to
        /// Bindings.
        /// </summary>
        protected abstract void UpdateBindings();

        #endregion
    }
}
