using System.Linq;
using NormeRex.Security.Data.Models;

namespace NormeRex.Desktop.Security
{
    using LoginLog = NormeRex.Security.Data.Models.LoginLog;

    /// <summary>
    /// The security logs: how they are kept (XML or SQLite), their master file names (a custom name, else the
    /// method's default name) and the login log and audit trail records carried by an export.
    /// </summary>
    public class Logs : CloneableConfigurationBase<Logs>
    {
        private LoggingMethod method = LoggingMethod.Xml;
        private string customLoginLogMasterFileName;
        private string customAuditTrailMasterFileName;
        private LoginLog loginLog;
        private AuditTrail auditTrail;

        public LoggingMethod Method
        {
            get { return this.method; }
            set { this.method = value; }
        }

        public string CustomLoginLogMasterFileName
        {
            get { return this.customLoginLogMasterFileName; }
            set { this.customLoginLogMasterFileName = value; }
        }

        public string CustomAuditTrailMasterFileName
        {
            get { return this.customAuditTrailMasterFileName; }
            set { this.customAuditTrailMasterFileName = value; }
        }

        public LoginLog LoginLog
        {
            get { return this.loginLog; }
            set { this.loginLog = value; }
        }

        public AuditTrail AuditTrail
        {
            get { return this.auditTrail; }
            set { this.auditTrail = value; }
        }

        public string GetLoginLogMaterFileName()
        {
            return string.IsNullOrEmpty(this.CustomLoginLogMasterFileName)
                ? SecuritySettings.GetDefaultLoginLogFileName(this.Method)
                : this.CustomLoginLogMasterFileName;
        }

        public string GetAuditTrailMaterFileName()
        {
            return string.IsNullOrEmpty(this.CustomAuditTrailMasterFileName)
                ? SecuritySettings.GetDefaultAuditTrailFileName(this.Method)
                : this.CustomAuditTrailMasterFileName;
        }

        public bool HasLoginLogs()
        {
            return this.LoginLog?.Operation?.Any() == true;
        }

        public bool HasAuditTrail()
        {
            return this.AuditTrail?.Entry?.Any() == true;
        }

        protected override void CopyToPrivate(Logs target)
        {
            target.Method = this.Method;
            target.CustomLoginLogMasterFileName = this.CustomLoginLogMasterFileName;
            target.CustomAuditTrailMasterFileName = this.CustomAuditTrailMasterFileName;
            target.LoginLog = this.LoginLog;
            target.AuditTrail = this.AuditTrail;
        }

        /// <summary> The logs of a new configuration: the default method, default master files and no records. </summary>
        public static Logs Default => new Logs();

        /// <summary> True when login log or audit trail records are carried. </summary>
        public bool HasLogs()
        {
            return this.HasLoginLogs() || this.HasAuditTrail();
        }

        /// <summary> Copies the login log and audit trail records (not the method or file names) to the target. </summary>
        public void CopyDataTo(Logs target)
        {
            target.LoginLog = this.LoginLog;
            target.AuditTrail = this.AuditTrail;
        }
    }
}
