using GalaSoft.MvvmLight;

namespace NormeRex.Desktop.Wizard.Steps
{
    using System;

    /// <summary>
    ///     View model for control containing settings for Auto import.
    /// </summary>
    public class AutoImportConfigurationViewModel : ViewModelBase
    {
        private readonly string _autoImportStepDescription;
        private bool _shouldConfigureAutoImport;

        /// <summary>
        ///     Initializes a new instance of the <see cref="AutoImportConfigurationViewModel" /> class.
        /// </summary>
        /// <param name="isMeasurementsImport">
        ///     Set to true if configuration is for measurements.
        /// </param>
        public AutoImportConfigurationViewModel(bool isMeasurementsImport, bool shouldKeepExistingConfiguration)
        {
            // The wording depends on the import kind only; it is fixed here because the property
            // has no setter.
            _autoImportStepDescription =
                isMeasurementsImport
                    ? "Automatically launch this protocol when a new measurement file is detected (via Folder Poll)"
                    : "Configure protocol to automatically import this data in future runs";
            // Keeping an existing configuration disables the checkbox, so the stored settings
            // cannot be changed in this step.
            IsAutoImportEnabled = !shouldKeepExistingConfiguration;
        }

        /// <summary>
        ///     Gets a value indicating whether the Auto Import checkbox is enabled.
        /// </summary>        
        public bool IsAutoImportEnabled{ get;}

        /// <summary>
        ///     Gets the Auto import step description.
        /// </summary>
        public string AutoImportStepDescription
        {
            get
            {
                return _autoImportStepDescription;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether a protocol should be imported automatically.
        /// </summary>
        public bool ShouldConfigureAutoImport
        {
            get
            {
                return _shouldConfigureAutoImport;
            }

            set
            {
                _shouldConfigureAutoImport = value;
                RaisePropertyChanged("ShouldConfigureAutoImport");
                // Listeners are notified on every set, even when the value is unchanged.
                RaiseConfigurationChanged();
            }
        }

        /// <summary>
        /// Raised when the auto import configuration changes
        /// </summary>
        public event EventHandler ConfigurationChanged;

        private void RaiseConfigurationChanged()
        {
            // Copying the handler first means a listener detached on another thread cannot cause a
            // null call.
            var handler = ConfigurationChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }
    }
}
