/*
 * Records login, lockout, logout and authentication events in an XML-file log built on
 * SimpleXmlLogBase. Each public logging method builds an ExportableLoginOperation stamped with the
 * current local time, serializes it to an XML node string and queues that string through the base
 * class. The protected overrides give the base class the file extension, a reader for stored
 * LoginLog documents, conversion of stored records into exportable ones, and an export header.
 */
namespace NormeRex.Security.LoginLog
{
    using System;
    using System.IO;
    using System.Xml.Serialization;

    using NormeRex.Common;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns;
    using NormeRex.Security.Data.Helpers;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.Data.Models;
    using NormeRex.Security.Logs;

    /// <summary>
    /// A simple xml file based login log.
    /// </summary>
    public class SimpleXmlLogInLog : SimpleXmlLogBase,
                                     ILogInLog
    {
        private const string logName = "LoginLog";

        public SimpleXmlLogInLog(IDependencyContainer container)
            : base(container, logName)
        {
        }

        protected override string Extension => "login";

        public void LogLogInAttempt(string userName, string userId, bool success, string description = "")
        {
            LogOperation(CreateOperation(userName, userId, LoginLogOperationType.LogIn, success, description));
        }

        public void LogUserLockedOut(string userName, string userId, string description)
        {
            // Lockouts are always recorded as unsuccessful, while logouts and authentications
            // below are always recorded as successful.
            LogOperation(CreateOperation(userName, userId, LoginLogOperationType.AccountLockedOut, false, description));
        }

        public void LogLogOut(string userName, string userId, string description)
        {
            LogOperation(CreateOperation(userName, userId, LoginLogOperationType.LogOut, true, description));
        }

        public void LogAuthentication(string userName, string userId, string description)
        {
            LogOperation(CreateOperation(userName, userId, LoginLogOperationType.Authentication, true, description));
        }

        private void LogOperation(ExportableLoginOperation logEntry)
        {
            // The CSV form appears only in the debug text; the XML form is what gets queued.
            Logger.Debug($"AppendOperation started for: ({logEntry.ToCSV()})");

            Logger.Debug("AppendOperation before QueueAddLogEntry");
            QueueAddLogEntry(logEntry.ToXML());

            Logger.Debug("AppendOperation completed.");
        }

        /// <summary>
        /// The new modifier hides an inherited CreateOperation member of the same name.
        /// </summary>
        private new ExportableLoginOperation CreateOperation(
            string userName,
            string userId,
            LoginLogOperationType type,
            bool success,
            string description)
        {
            ValidateUser(userName);

            // A single DateTime.Now read feeds both Date and Time, so the two parts cannot fall on
            // different sides of midnight when ToCSV recombines them.
            var time = DateTime.Now;
            // A null description becomes an empty string before ToXMLString is applied.
            var operation = new ExportableLoginOperation
            {
                Date = time.Date,
                Time = time,
                Type = type,
                UserName = userName,
                UserId = userId,
                Success = success,
                Description = (description ?? "").ToXMLString()
            };

            return operation;
        }

        protected override IHasLogRecords Deserialize(Stream stream)
        {
            return ModelSerializer.DeserializeStream<Data.Models.LoginLog>(stream, true);
        }

        protected override IExportableLogRecord GetExportableRecord(ILogRecord record)
        {
            // Copying the stored operation's properties onto a new ExportableLoginOperation gives
            // it ToXML and ToCSV, and the cast throws InvalidCastException for any record that is
            // not a LoginLogOperation.
            var ret = new ExportableLoginOperation();
            ((LoginLogOperation)record).CopyObjectProperties(ret);
            return ret;
        }

        protected override IExportable GetExportableHeader()
        {
            return new ExportableLoginOperationHeader();
        }
    }
}
