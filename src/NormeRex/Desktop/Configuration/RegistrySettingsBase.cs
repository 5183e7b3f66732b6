using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Infrastructure;
using NormeRex.PlugIns.Configuration;

namespace NormeRex.Desktop.Configuration
{
    /// <summary> This component encapsulates the logic and implementation to read and write
    ///           primitive types properties using the Windows registry. </summary>
    public abstract class RegistrySettingsBase
    {
        #region Private fields

        private readonly IPrimitiveStorage _storage;

        #endregion


        #region Constructors

        /// <summary> Initializes a new instance of the <see cref="RegistrySettingsBase"/> class. </summary>
        ///
        /// <param name="storage"> The storage. </param>
        protected RegistrySettingsBase(IPrimitiveStorage storage)
        {
            _storage = storage ?? throw new ArgumentNullException(nameof(storage));
        }

        #endregion


        #region Public and protected properties

        protected IPrimitiveStorage Storage => _storage;

        /// <summary>
        /// All settings sit under the product's machine-wide and per-user roots; Machine, Scripting
        /// and Security read the machine root, User, Analysis and Report read the per-user root.
        /// </summary>
        protected IPrimitiveLocation Machine => Storage.Machine.MAD;

        protected IPrimitiveLocation Scripting => Storage.Machine.MAD.Scripting;

        protected IPrimitiveLocation Security => Storage.Machine.MAD.Security;

        protected IPrimitiveLocation User => Storage.User.MAD;

        protected IPrimitiveLocation Analysis => Storage.User.MAD.Analysis;

        /// <summary>
        /// Report is a subfolder of Analysis, so its path is the Analysis path plus "Report".
        /// </summary>
        protected IPrimitiveLocation Report => Analysis["Report"];

        #endregion


        #region Events

        /// <summary>
        /// Starts with an empty delegate so RaisePropertyChanged can invoke the event without a
        /// null check, even with no subscribers.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        #endregion


        #region Protected methods

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The sender passed to handlers is the type from LocalSettingsProviderTypeHandle, not
            // this instance, so handlers should not cast the sender to the settings class.
            PropertyChanged(Type.GetTypeFromHandle(LocalSettingsProviderTypeHandle.GetTypeHandle()), new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
