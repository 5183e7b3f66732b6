/*
 * Lets the user view, edit and apply the whole configuration XML held by the hub. Editing
 * ConfigXml enables the Apply command. Apply validates a copy through the hub, which may rewrite
 * it, and passes it to ApplyChanges only when it is valid. ApplyChanges disables Apply again and
 * then either reports the text as a fix, when the hub's current XML is invalid, or requests a save
 * and applies it. The hub's change and reload events reload the text and disable Apply; these
 * handlers are attached in InitializeUncommonSettings and detached on dispose.
 */
using System;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using NormeRex.Data.Helpers;
using NormeRex.Desktop.Security;
using NormeRex.MatrixTransform.EditorControl.Helpers;
using NormeRex.PlugIns;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal class XmlSectionViewModel : SectionViewModelBase
    {
        private string _configXml;
        private string _validationErrorMessage;
        private bool _isApplyEnabled;
        private bool _isInReadOnlyState;

        public XmlSectionViewModel(
            IDependencyContainer container) : base(container)
        {
            XmlSchemaBundle = SchemaBundles.GetMtaSchemaBundle();
            // The text is read once here; later hub updates arrive only after
            // InitializeUncommonSettings attaches the handlers.
            _configXml = Hub.ConfigXml;
            // The CanExecute check reads IsApplyEnabled, whose setter raises CanExecuteChanged.
            ApplyCommand = new RelayCommand(Apply, ()=>IsApplyEnabled);
        }

        public string ConfigXml
        {
            get => _configXml;
            set
            {
                if (_configXml == value)
                {
                    return;
                }
                _configXml = value;
                // Any new text sets this, including text reloaded from the hub;
                // UpdateConfigXmlFromDataHub clears it again right after.
                IsApplyEnabled = true;
                RaisePropertyChanged(() => ConfigXml);
            }
        }

        public string ValidationErrorMessage
        {
            get => _validationErrorMessage;
            set
            {
                _validationErrorMessage = value;
                RaisePropertyChanged(() => ValidationErrorMessage);
            }
        }

        public bool IsApplyEnabled
        {
            get => _isApplyEnabled;
            set
            {
                _isApplyEnabled = value;
                // CheckBeginInvokeOnUI runs the notification directly on the UI thread or queues
                // it there, so this setter works from any thread.
                DispatcherHelper.CheckBeginInvokeOnUI(ApplyCommand.RaiseCanExecuteChanged);
                RaisePropertyChanged(()=>IsApplyEnabled);
            }
        }

        public bool IsInReadOnlyState
        {
            get => _isInReadOnlyState;
            private set
            {
                if (_isInReadOnlyState == value)
                {
                    return;
                }
                _isInReadOnlyState = value;
                RaisePropertyChanged(() => IsInReadOnlyState);
                // IsXmlReadOnly depends on this state, so it is notified as well.
                RaisePropertyChanged(()=>IsXmlReadOnly);
            }
        }

        public string XmlSchemaBundle { get; }

        /// <summary>
        /// Read-only when the section is locked or the user lacks the EditXml permission. The
        /// permission is checked on each read and raises no change notification itself.
        /// </summary>
        public bool IsXmlReadOnly => IsInReadOnlyState || !EnhancedSecurity.CanPerformOperation(Operations.EditXml);

        public RelayCommand ApplyCommand { get; }

        public override void InitializeUncommonSettings()
        {
            // Removing before adding keeps one subscription per event, even when this runs several
            // times.
            Hub.ConfigXmlReloaded -= OnConfigXmlChanged;
            Hub.ConfigXmlChanged -= OnConfigXmlChanged;
            Hub.ConfigXmlChanged += OnConfigXmlChanged;
            Hub.ConfigXmlReloaded += OnConfigXmlChanged;
        }

        private void OnConfigXmlChanged(object sender, EventArgs eventArgs)
        {
            UpdateConfigXmlFromDataHub();
        }

        public bool ValidateConfigXml(ref string configXml)
        {
            string validationErrorMessage;
            // configXml goes by ref, so the hub may hand back changed text, and Apply then applies
            // that text instead of the bound one. Script rules follow the CreateEditScripts
            // permission.
            var result = Hub.ValidateConfigXml(
                new ValidationSettings(EnhancedSecurity.CanPerformOperation(Operations.CreateEditScripts)),
                ref configXml, out validationErrorMessage);
            // Set on every validation, success included, replacing any earlier message.
            ValidationErrorMessage = validationErrorMessage;
            return result;
        }

        public void ApplyChanges(string configXml)
        {
            EnhancedSecurity.AddAuditTrailEntryOperation(Operations.EditXml);
            IsApplyEnabled = false;
            // While the hub's current XML is invalid, the new text is sent as a fix instead of
            // being saved and applied.
            if (!Hub.IsXmlValid)
            {
                Hub.RaiseConfigFixed(configXml);
                return;
            }
            Hub.RaiseSaveRequested();
            Hub.ApplyConfigXml(configXml, true);
        }

        public void UpdateConfigXmlFromDataHub()
        {
            ConfigXml = Hub.ConfigXml;
            // Cleared after the ConfigXml setter has enabled it, so a reload leaves nothing to
            // apply.
            IsApplyEnabled = false;
        }

        private void Apply()
        {
            var configXml = ConfigXml;
            if (ValidateConfigXml(ref configXml))
            {
                ApplyChanges(configXml);
            }
        }

        public override void SetIsReadOnly(bool isReadOnly)
        {
            IsInReadOnlyState = isReadOnly;
        }

        protected override void DisposeExecute()
        {
            Hub.ConfigXmlChanged -= OnConfigXmlChanged;
            Hub.ConfigXmlReloaded -= OnConfigXmlChanged;
        }
    }
}
