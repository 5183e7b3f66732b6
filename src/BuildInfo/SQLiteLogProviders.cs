/*
 * Defines the SQLite record types and the two providers that write audit-trail entries and login
 * events into a table named Logs. LogRecordBase holds the shared columns, which are the Guid key,
 * a DateTime encoded with ToBinary, the user fields and a type string. Each subclass adds its own
 * columns and renders one row either as an XML element or as a CSV line through GetProperties.
 * Each provider builds a record with a new Guid and the current local time, then hands it to
 * InsertRecord on its generic base. Each provider also overrides the base's root node name and
 * exportable header.
 */
#pragma warning disable IDE1006 // Benennungsstile
// Compilation uses values, which are valid on 2024-06-27.
using System.Linq;

[assembly: global::BuildInfo.AssemblyInfo("NormeRex.Security.Logs.SQLite")]
namespace BuildInfo {
    /// <summary>
    /// Exposes a fixed DateTime as a static read-only field.
    /// </summary>
    static class BuildStamp {
        public static readonly global::System.DateTime BuildDate = new global::System.DateTime(2024, 6, 27);
    }
    /// <summary>
    /// The constructor keeps nothing from its string argument, so the attribute only marks the
    /// assembly and carries no readable value.
    /// </summary>
    class AssemblyInfoAttribute : global::System.Attribute {
        public AssemblyInfoAttribute([global::JetBrains.Annotations.NotNull] string str) {
        }
    }
}
#pragma warning restore IDE1006 // Benennungsstile
#pragma warning disable IDE1006 // Benennungsstile
// Compilation uses values, which are valid on 2024-06-27.

namespace NormeRex.Security.Logs.SQLite
{
    /// <summary>
    /// Audit-trail row: the base columns plus one Entry text column, all mapped to the same table
    /// name as the other record classes.
    /// </summary>
    [global::SQLite.Table("Logs")]
    public class AuditTrailRecord : global::NormeRex.Security.Logs.SQLite.LogRecordBase, global::NormeRex.Security.Data.Interfaces.IExportableLogRecord, global::NormeRex.Security.Data.Interfaces.ILogRecord, global::NormeRex.Security.Data.Interfaces.IExportable
    {
        private string entry;
        
        public AuditTrailRecord()
        {
        }
        
        public string Entry
        {
            get
            {
                return this.entry;
            }
            set
            {
                this.entry = value;
            }
        }
        /// <summary>
        /// Builds a single Entry element by plain string concatenation. Every attribute value and
        /// the body pass through Str.ToXMLString, except the date and time, which come from the
        /// decoded Timestamp and the base formats. Those values stay in the stored kind, so a local
        /// entry at 14:05:09.123 renders Time="14:05:09.123" without UTC conversion, unlike the CSV
        /// output.
        /// </summary>
        public string ToXML()
        {
            System.DateTime dt = base.GetDateTime();
            return string.Concat(new string[] {
                        "<Entry Date=\"",
                        dt.ToString(global::NormeRex.Security.Logs.SQLite.LogRecordBase.DateFormat),
                        "\" Time=\"",
                        dt.ToString(global::NormeRex.Security.Logs.SQLite.LogRecordBase.TimeFormat),
                        "\" UserId=\"",
                        global::NormeRex.Security.Data.Helpers.Str.ToXMLString(this.UserId),
                        "\" UserName=\"",
                        global::NormeRex.Security.Data.Helpers.Str.ToXMLString(this.UserName),
                        "\" Type=\"",
                        global::NormeRex.Security.Data.Helpers.Str.ToXMLString(this.Type),
                        "\">",
                        global::NormeRex.Security.Data.Helpers.Str.ToXMLString(this.Entry),
                        "</Entry>"});
        }
        /// <summary>
        /// Appends Entry after the four base values, so the CSV columns are UTC time, user name,
        /// user id, type, then entry.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<string> GetProperties()
        {
            return base.GetProperties().Concat(new string[] {
                        this.Entry});
        }
    }
    
    /// <summary>
    /// Audit-trail writer: it only adds records, with RootNodeName and GetExportableHeader
    /// supplying the provider-specific values that the generic base asks for.
    /// </summary>
    public class AuditTrailSQLiteLogProvider : global::NormeRex.Security.Logs.SQLite.SQLiteLogProviderBase<global::NormeRex.Security.Logs.SQLite.AuditTrailRecord>, global::NormeRex.Security.Data.Interfaces.IAuditTrail, global::NormeRex.Security.Data.Interfaces.ISecurityLog, System.IDisposable
    {
        
        public AuditTrailSQLiteLogProvider(global::NormeRex.PlugIns.IDependencyContainer container) : 
        base(container)
        {
        }
        
        protected override string RootNodeName
        {
            get
            {
                return "AuditTrail";
            }
        }
        
        /// <summary>
        /// The parameters arrive as userName, then userId, and are assigned by name, so the record
        /// order does not matter. xmlEntry is stored unchanged, and ToXML later passes it through
        /// Str.ToXMLString when rendering.
        /// </summary>
        public void AddEntry(string userName, string userId, string type, string xmlEntry)
        {
            global::NormeRex.Security.Logs.SQLite.AuditTrailRecord record = new global::NormeRex.Security.Logs.SQLite.AuditTrailRecord {
                        // A new Guid is used on every call, so the primary key does not depend on
                        // the caller's data. DateTime.Now.ToBinary keeps the Local kind, which
                        // FromBinary restores when the row is read.
                        Id = System.Guid.NewGuid(),
                        Timestamp = System.DateTime.Now.ToBinary(),
                        UserId = userId,
                        UserName = userName,
                        Type = type,
                        Entry = xmlEntry};
            this.InsertRecord(record);
        }
        
        protected override global::NormeRex.Security.Data.Interfaces.IExportable GetExportableHeader()
        {
            return new global::NormeRex.Security.Data.Models.ExportableAuditTrailHeader();
        }
    }
    
    /// <summary>
    /// Login row: the base columns plus Success and Description.
    /// </summary>
    [global::SQLite.Table("Logs")]
    public class LoginLogRecord : global::NormeRex.Security.Logs.SQLite.LogRecordBase, global::NormeRex.Security.Data.Interfaces.IExportableLogRecord, global::NormeRex.Security.Data.Interfaces.ILogRecord, global::NormeRex.Security.Data.Interfaces.IExportable
    {
        
        private bool success;
        
        private string description;
        
        public LoginLogRecord()
        {
        }
        
        public bool Success
        {
            get
            {
                return this.success;
            }
            set
            {
                this.success = value;
            }
        }
        
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
            }
        }
        /// <summary>
        /// Renders a self-closing Operation element. Success is written through the invariant bool
        /// text and then lowercased, so true becomes Success="true".
        /// </summary>
        public string ToXML()
        {
            System.DateTime dt = base.GetDateTime();
            return string.Concat(new string[] {
                        "<Operation Date=\"",
                        dt.ToString(global::NormeRex.Security.Logs.SQLite.LogRecordBase.DateFormat),
                        "\" Time=\"",
                        dt.ToString(global::NormeRex.Security.Logs.SQLite.LogRecordBase.TimeFormat),
                        "\" UserId=\"",
                        global::NormeRex.Security.Data.Helpers.Str.ToXMLString(this.UserId),
                        "\" UserName=\"",
                        global::NormeRex.Security.Data.Helpers.Str.ToXMLString(this.UserName),
                        "\" Type=\"",
                        global::NormeRex.Security.Data.Helpers.Str.ToXMLString(this.Type),
                        "\" Success=\"",
                        this.Success.ToString(global::System.Globalization.CultureInfo.InvariantCulture).ToLowerInvariant(),
                        "\" Description=\"",
                        global::NormeRex.Security.Data.Helpers.Str.ToXMLString(this.Description),
                        "\" />"});
        }
        /// <summary>
        /// string.Format on a bool gives "True" or "False", so the CSV keeps the capitalised form
        /// while the XML is lowercased. Description follows Success as the last column.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<string> GetProperties()
        {
            return base.GetProperties().Concat(new string[] {
                        string.Format("{0}", this.Success),
                        this.Description});
        }
    }
    
    public class LogInLogSQLiteLogProvider : global::NormeRex.Security.Logs.SQLite.SQLiteLogProviderBase<global::NormeRex.Security.Logs.SQLite.LoginLogRecord>, global::NormeRex.Security.Data.Interfaces.ILogInLog, global::NormeRex.Security.Data.Interfaces.ISecurityLog, System.IDisposable
    {
        
        public LogInLogSQLiteLogProvider(global::NormeRex.PlugIns.IDependencyContainer container) : 
        base(container)
        {
        }
        
        protected override string RootNodeName
        {
            get
            {
                return "LoginLog";
            }
        }
        
        /// <summary>
        /// The type string is the enum member name, because "{0}" formats an enum as its name
        /// (LogIn). The caller's success flag is stored as given.
        /// </summary>
        public void LogLogInAttempt(string userName, string userId, bool success, string description)
        {
            this.LogOperation(userName, userId, string.Format("{0}", global::NormeRex.Security.Data.Models.LoginLogOperationType.LogIn), success, description);
        }
        
        /// <summary>
        /// A lockout is always recorded with Success false, whatever led to it.
        /// </summary>
        public void LogUserLockedOut(string userName, string userId, string description)
        {
            this.LogOperation(userName, userId, string.Format("{0}", global::NormeRex.Security.Data.Models.LoginLogOperationType.AccountLockedOut), false, description);
        }
        
        /// <summary>
        /// Logouts are always recorded as successful.
        /// </summary>
        public void LogLogOut(string userName, string userId, string description)
        {
            this.LogOperation(userName, userId, string.Format("{0}", global::NormeRex.Security.Data.Models.LoginLogOperationType.LogOut), true, description);
        }
        
        /// <summary>
        /// Authentication events are always recorded as successful.
        /// </summary>
        public void LogAuthentication(string userName, string userId, string description)
        {
            this.LogOperation(userName, userId, string.Format("{0}", global::NormeRex.Security.Data.Models.LoginLogOperationType.Authentication), true, description);
        }
        
        /// <summary>
        /// Shared path for all four public methods: it writes a debug line, builds one
        /// LoginLogRecord and inserts it. The empty default for description applies only to direct
        /// calls, since every public caller passes one explicitly.
        /// </summary>
        private void LogOperation(string userName, string userId, string type, bool success, string description = "")
        {           
            // The debug text contains the type, user name, user id and success flag.
            base.Log.Debug(string.Format("SQLiteLoginLogProvider.Log{0}(userName: {1}, userId: {2}, success: {3}, description).", type, userName, userId, success));
            global::NormeRex.Security.Logs.SQLite.LoginLogRecord record = new global::NormeRex.Security.Logs.SQLite.LoginLogRecord {
                        Id = System.Guid.NewGuid(),
                        Timestamp = System.DateTime.Now.ToBinary(),
                        UserId = userId,
                        UserName = userName,
                        Type = type,
                        Success = success,
                        Description = description};
            this.InsertRecord(record);
        }
        
        protected override global::NormeRex.Security.Data.Interfaces.IExportable GetExportableHeader()
        {
            return new global::NormeRex.Security.Data.Models.ExportableLoginOperationHeader();
        }
    }
    
    /// <summary>
    /// Shared columns for every log row. Subclasses map to the same table name and extend the
    /// column set.
    /// </summary>
    [global::SQLite.Table("Logs")]
    public class LogRecordBase
    {
        
        /// <summary>
        /// Used only for the XML Date attribute. The CSV time uses the "u" pattern instead.
        /// </summary>
        protected const string DateFormat = "yyyy-MM-dd";
        
        /// <summary>
        /// Millisecond precision, e.g. 09:30:00.250, used for the XML Time attribute.
        /// </summary>
        protected const string TimeFormat = "HH:mm:ss.fff";
        
        private System.Guid guid;
        
        private long timestamp;
        
        private string userId;
        
        private string userName;
        
        private string type;
        
        public LogRecordBase()
        {
        }
        
        /// <summary>
        /// Primary key. The providers assign a fresh Guid per insert.
        /// </summary>
        [global::SQLite.PrimaryKey()]
        public System.Guid Id
        {
            get
            {
                return this.guid;
            }
            set
            {
                this.guid = value;
            }
        }
        
        /// <summary>
        /// Holds DateTime.ToBinary output, not raw ticks. A local value also encodes its kind, so
        /// decode it only through GetDateTime.
        /// </summary>
        public long Timestamp
        {
            get
            {
                return this.timestamp;
            }
            set
            {
                this.timestamp = value;
            }
        }
        
        public string UserId
        {
            get
            {
                return this.userId;
            }
            set
            {
                this.userId = value;
            }
        }
        
        public string UserName
        {
            get
            {
                return this.userName;
            }
            set
            {
                this.userName = value;
            }
        }
        
        public string Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }
        /// <summary>
        /// Not stored. This is the calendar date of the decoded timestamp with the time set to
        /// midnight.
        /// </summary>
        [global::SQLite.Ignore()]
        public System.DateTime Date
        {
            get
            {
                return this.GetDateTime().Date;
            }
        }
        /// <summary>
        /// Not stored. Despite the name, it returns the full decoded date and time, not only the
        /// time of day.
        /// </summary>
        [global::SQLite.Ignore()]
        public System.DateTime Time
        {
            get
            {
                return this.GetDateTime();
            }
        }
        /// <summary>
        /// Formats the GetProperties sequence with the invariant culture. Subclasses control the
        /// columns by overriding GetProperties, not by overriding this method.
        /// </summary>
        public string ToCSV()
        {
            return global::NormeRex.Data.CsvFormatter.ConvertToCsv(this.GetProperties(), global::System.Globalization.CultureInfo.InvariantCulture);
        }
        
        /// <summary>
        /// Reverses ToBinary. A Local-kind value is brought back as local time in the current time
        /// zone.
        /// </summary>
        protected System.DateTime GetDateTime()
        {
            return System.DateTime.FromBinary(this.Timestamp);
        }
        
        /// <summary>
        /// The time is converted to UTC and written in the "u" pattern, giving text like yyyy-MM-dd
        /// HH:mm:ssZ without milliseconds. The user name comes before the user id, which is the
        /// reverse of the XML attribute order.
        /// </summary>
        protected virtual System.Collections.Generic.IEnumerable<string> GetProperties()
        {
            return new string[] {
                        this.GetDateTime().ToUniversalTime().ToString("u"),
                        this.UserName,
                        this.UserId,
                        this.Type};
        }
    }
}
#pragma warning restore IDE1006 // Benennungsstile
