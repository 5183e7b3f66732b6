using System;
using Infrastructure;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.Configuration
{
    /// <summary> This component encapsulates the logic and implementation to read and write
    ///           primitive types properties using the Windows registry. </summary>
    ///
    /// <seealso cref="IPrimitiveStorage" />
    public class RegistryStorage : MarshalByRefObject, IPrimitiveStorage
    {
        #region Private constants

        /// <summary>
        /// Paths begin with the full hive name because the adapter splits off the text before the
        /// first backslash to choose the hive.
        /// </summary>
        private const string MACHINE_PATH   = @"HKEY_LOCAL_MACHINE\SOFTWARE\NormeRex";
        private const string USER_PATH      = @"HKEY_CURRENT_USER\SOFTWARE\NormeRex";

        #endregion


        #region Private fields

        private readonly RegistryAdapter         _adapter;
        private readonly IMachineLocation        _machine;
        private readonly IUserLocation           _user;

        #endregion


        #region Constructors

        /// <summary> Initializes a new instance of the <see cref="RegistryStorage"/> class. </summary>
        ///
        /// <param name="log"> The log. </param>
        public RegistryStorage(ILog log)
        {
            // A single adapter and log serve both the machine and user trees.
            _adapter = new RegistryAdapter(log);
            _machine = new MachineLocations(_adapter, MACHINE_PATH);
            _user    = new UserRegistryLocation(_adapter, USER_PATH);
        }

        #endregion


        #region Private properties

        private RegistryAdapter            Adapter => _adapter;

        #endregion


        #region IPrimitiveStorage interface implementation

        public IMachineLocation            Machine => _machine;

        public IUserLocation               User    => _user;

        #endregion
    }
}
