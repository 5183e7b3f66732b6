/*
 * Holds string constants for log configuration: setting key names for the login log and audit
 * trail providers, fully qualified provider type names assembled from shared namespace prefixes,
 * and the default database and XML master file names.
 */
namespace ConfigurationReaders
{
    internal static class LogConfigKeys
    {
        #region Loggings - Log In logging
        public const string LogInLogAssemblyKey = "LogInLogAssembly";
        public const string LogInLogClassKey = "LogInLogClass";
        public const string LogInLogXmlFilePathKey = "LogInLogXmlFilePath";

        #endregion

        #region Loggings - Audit Trail logging
        public const string AuditTrailAssemblyKey = "AuditTrailAssembly";
        public const string AuditTrailClassKey = "AuditTrailClass";
        public const string AuditTrailXmlFilePathKey = "AuditTrailXmlFilePath";

        #endregion

        /// <summary>
        /// Both SQLite provider type names below are built by appending to this prefix, so changing
        /// it changes both.
        /// </summary>
        public const string SQLiteLogsNamespace = "NormeRex.Security.Logs.SQLite";

        public const string LogInLogSQLiteProviderType = SQLiteLogsNamespace + ".LogInLogSQLiteLogProvider";
        public const string LoginLogDatabaseFile = "LoginLog.logdb";

        public const string AuditTrailSQLiteProviderType = SQLiteLogsNamespace + ".AuditTrailSQLiteLogProvider";
        public const string AuditTrailDatabaseFile = "AuditTrail.logdb";

        #region LoginLog done by SimpleXmlLogInLog
        public const string LoginLogTypeName = "NormeRex.Security.LoginLog";
        /// <summary>
        /// The value is LoginLogTypeName with .SimpleXmlLogInLog appended; as a type name string it
        /// must match the target type's full name exactly.
        /// </summary>
        public const string SimpleXmlLogInLogTypeName = LoginLogTypeName + ".SimpleXmlLogInLog";

        public const string LoginLogMasterFileName = "LoginLogMasterFile.xml";
        #endregion

        #region AuditTrail done by SimpleXmlAuditTrail
        public const string AuditTrailTypeName = "NormeRex.Security.AuditTrail";
        public const string SimplXmlAuditTrailTypeName = AuditTrailTypeName + ".SimplXmlAuditTrail";

        public const string AuditTrailMasterFileName = "AuditTrailMasterFile.xml";
        #endregion
    }
}
