/*
 * Holds a fixed set of security policy values, exposed through ISecurityOptions: the failed-login
 * limit, session duration, password history count, password aging, minimum password length and
 * encryption settings. Each value is stored once by the constructor in a readonly field and is
 * then only read through a getter, so an instance cannot change after it is built.
 */
using NormeRex.PlugIns.Interfaces.Security;

namespace Common.WebServiceTypes
{
    /// <summary>
    /// Because this is a struct, default(SecurityOptions) skips the constructor and yields zero for
    /// every count, false for EncryptPassword and null for EncryptionKey.
    /// </summary>
    public struct SecurityOptions : ISecurityOptions
    {
        #region Data Members      
        private readonly int _failedLoginAttemptsCount;
        private readonly int _sessionDuration;
        private readonly int _passwordHistoryCount;
        private readonly int _passwordAging;
        private readonly int _passwordMinLength;
        private readonly bool _encryptPassword;
        private readonly string _encryptionKey;
        #endregion

        #region Constructor
        /// <summary>
        /// Arguments are stored exactly as given, with no range or null checks, so callers must
        /// supply valid values.
        /// </summary>
        public SecurityOptions(int failedLoginAttemptsCount, int sessionDuration, int passwordHistoryCount,
            int passwordAging, int passwordMinLength, bool encryptPassword, string encryptionKey)
        {
            _failedLoginAttemptsCount = failedLoginAttemptsCount;
            _sessionDuration = sessionDuration;
            _passwordHistoryCount = passwordHistoryCount;
            _passwordAging = passwordAging;
            _passwordMinLength = passwordMinLength;
            _encryptPassword = encryptPassword;
            _encryptionKey = encryptionKey;
        }
        #endregion

        #region Properties
        public int FailedLoginAttemptsCount
        {
            get { return _failedLoginAttemptsCount; }
        }
        public int SessionDuration
        {
            get { return _sessionDuration; }
        }
        public int PasswordHistoryCount
        {
            get { return _passwordHistoryCount; }
        }
        public int PasswordAging
        {
            get { return _passwordAging; }
        }
        public int PasswordMinLength
        {
            get { return _passwordMinLength; }
        }
        public bool EncryptPassword
        {
            get { return _encryptPassword; }
        }
        public string EncryptionKey
        {
            get { return _encryptionKey; }
        }
        #endregion
    }
}
