using System;
using System.Xml.Serialization;

namespace NormeRex.Desktop.Licensing
{
    /// <summary>
    /// The XML shape of the settings file; renaming a property changes its element name, and older
    /// files would then lose that value.
    /// </summary>
    public class SettingsData
    {
        private string _deactivationCode;

        private DateTime? _activationDate;

        private bool _dismissRegistrationDialog;
        private bool _hideRegistrationLink;

        // note: internal is not good enough...the XmlSerializer throws an exception.
        public SettingsData()
        {
        }

        /// <summary>
        /// Gets or sets the deactivation code.
        /// </summary>
        /// <value>
        /// The deactivation code.
        /// </value>
        public string DeactivationCode
        {
            get { return _deactivationCode; }
            set { _deactivationCode = value; }
        }

        /// <summary>
        /// Gets or sets the activation date.
        /// </summary>
        /// <value>
        /// The activation date.
        /// </value>
        public DateTime? ActivationDate
        {
            get { return _activationDate; }
            set { _activationDate = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [dismiss registration dialog].
        /// </summary>
        /// <value>
        /// <c>true</c> if [dismiss registration dialog]; otherwise, <c>false</c>.
        /// </value>
        public bool DismissRegistrationDialog
        {
            get { return _dismissRegistrationDialog; }
            set { _dismissRegistrationDialog = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [hide registration link].
        /// </summary>
        /// <value>
        /// <c>true</c> if [hide registration link]; otherwise, <c>false</c>.
        /// </value>
        public bool HideRegistrationLink
        {
            get { return _hideRegistrationLink; }
            set { _hideRegistrationLink = value; }
        }
    }
}
