/*
 * Holds the fixed defaults and plugin addresses the security setup uses: authentication, login-log
 * and audit-trail plugins keyed by method, and default log file names per logging method. The
 * fixed defaults also cover logon type, routine account, Excel protection password, service name,
 * users group and autologin. Everything is a constant or a static readonly value created once.
 */
using NormeRex.Security.Data.Models;
using NormeRex.PlugIns;
using NormeRex.Security.SecurityManagement;
using System;
using System.Collections.Generic;

namespace NormeRex.Desktop.Security
{
    public static class SecuritySettings
    {
        public const string SetupWizardKey_DisableSecurity = "/disable";

        #region Plugins

        public static readonly ModuleAddress EmptyPlugin = new ModuleAddress("", "");

        /// <summary>
        /// Only Windows and MAD are mapped here. Reading another AuthenticationMethod with the
        /// indexer throws KeyNotFoundException, while TryGetValue returns false.
        /// </summary>
        public static readonly Dictionary<AuthenticationMethod, ModuleAddress> AuthenticationPlugins = new Dictionary<AuthenticationMethod, ModuleAddress>()
        {
            {AuthenticationMethod.Windows,  new ModuleAddress("NormeRex", "NormeRex.Security.WindowsAuthentication.WindowsAuthentication")},
            {AuthenticationMethod.MAD,      new ModuleAddress("NormeRex", "NormeRex.Security.WindowsGroupAuthentication.WindowsGroupAuthentication")}
        };
        /// <summary>
        /// "XML user authentication"
        /// </summary>
        public static readonly ModuleAddress DelegatedAuthenticationPlugin = new ModuleAddress("NormeRex", "NormeRex.Security.XmlAuthentication.DelegatedAuthentication");
                                                                            
        /// <summary>
        /// Each map has one entry per LoggingMethod handled by the file-name methods below, SQLite
        /// and Xml.
        /// </summary>
        public static readonly Dictionary<LoggingMethod, ModuleAddress> LoginLoggingPlugins = new Dictionary<LoggingMethod, ModuleAddress>()
        {
            {LoggingMethod.SQLite,  new ModuleAddress("NormeRex",  "NormeRex.Security.Logs.SQLite.LogInLogSQLiteLogProvider")},
            {LoggingMethod.Xml,     new ModuleAddress("NormeRex",     "NormeRex.Security.LoginLog.SimpleXmlLogInLog")}
        };

        public static readonly Dictionary<LoggingMethod, ModuleAddress> AuditLoggingPlugins = new Dictionary<LoggingMethod, ModuleAddress>()
        {
            {LoggingMethod.SQLite,  new ModuleAddress("NormeRex", "NormeRex.Security.Logs.SQLite.AuditTrailSQLiteLogProvider")},
            {LoggingMethod.Xml,     new ModuleAddress("NormeRex", "NormeRex.Security.AuditTrail.SimplXmlAuditTrail")}
        };

        /// <summary>Gets default file name by logging method</summary>
        /// <param name="method">logging method</param>
        /// <returns>file name</returns>
        /// <exception cref="NotSupportedException">Thrown when logging method is not supported.</exception>
        public static string GetDefaultLoginLogFileName(LoggingMethod method)
        {
            // Returns a fixed name for SQLite or Xml. Any other value, such as an integer cast to
            // LoggingMethod, throws NotSupportedException with the value in the message.
            switch (method)
            {
                case LoggingMethod.SQLite:
                {
                    return "LoginLog.logdb";
                }
                case LoggingMethod.Xml:
                {
                    return "LoginLogMasterFile.xml";
                }
                default:
                {
                    throw new NotSupportedException(string.Format("The {0} logging method is not supported.", method));
                }
            }
        }

        /// <summary>Gets default file name by logging method</summary>
        /// <param name="method">logging method</param>
        /// <returns>file name</returns>
        /// <exception cref="NotSupportedException">Thrown when logging method is not supported.</exception>
        public static string GetDefaultAuditTrailFileName(LoggingMethod method)
        {
            // This uses the same split as the login-log method: SQLite files take .logdb and Xml
            // files take .xml, with AuditTrail in place of LoginLog.
            switch (method)
            {
                case LoggingMethod.SQLite:
                {
                    return "AuditTrail.logdb";
                }
                case LoggingMethod.Xml:
                {
                    return "AuditTrailMasterFile.xml";
                }
                default:
                {
                    throw new NotSupportedException(string.Format("The {0} logging method is not supported.", method));
                }
            }
        }

        #endregion Plugins

        #region Userdefaults

        /// <summary>
        /// This is not used as the default by RegistrySettingsBase, whose logon-type settings fall
        /// back to 0 through GetInt.
        /// </summary>
        public const LogonType DefaultLogonType = LogonType.Interactive;

        public const string DefaultRoutineAccount = "LabUser";

        /// <summary>
        /// RegistrySettingsBase.ExcelProtectionPassword returns this value when no password bytes
        /// are stored or decryption fails.
        /// </summary>
        public const string DefaultExcelProtectionPassword = "Password123";

        #endregion

        #region Sync Service

        public const string SyncServiceName = "NormeRex.Security.SyncService";

        #endregion Sync Service

        #region Authentication Plugins

        public const string DefaultUsersGroupName = "NormeRexDesktopUsers";

        #endregion Authentication Plugins

        #region Login Logging Plugin

        /// <summary>
        /// This is separate from RegistrySettingsBase.AutologinAnyWindowsAccount, which reads false
        /// when its key is absent.
        /// </summary>
        public const bool DefaultAutologinStatus = true;

        #endregion Login Logging Plugin
    }
}
