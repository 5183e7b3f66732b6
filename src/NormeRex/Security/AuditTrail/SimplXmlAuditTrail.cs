/*
 * Audit entries are written as XML records through the SimpleXmlLogBase log, which is given
 * "AuditTrail" and the "audit" extension. Each new entry is checked with ValidateUser, stamped
 * with the current local time, written to the debug log as CSV, then queued as an XML node. The
 * explicit ISecurityLog members forward to the base-class methods of the same names.
 */
using System;
using System.IO;
using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using NormeRex.Security.Logs;

namespace NormeRex.Security.AuditTrail
{
	public class SimplXmlAuditTrail : SimpleXmlLogBase, IAuditTrail, ISecurityLog, IDisposable
	{
		public SimplXmlAuditTrail(IDependencyContainer container) : base(container, "AuditTrail")
		{
		}

		protected override string Extension
		{
			get { return "audit"; }
		}

		public void AddEntry(string userName, string userId, string type, string xmlEntry)
		{
			ExportableAuditTrailEntry entry = ConstructEntry(userName, userId, type, xmlEntry);
			Logger.Debug(
				"AddEntry started for (" + entry.ToCSV() +
				")", null);
			QueueAddLogEntry(entry.ToXML());
			Logger.Debug("AddEntry completed.", null);
		}

		private ExportableAuditTrailEntry ConstructEntry(string userName, string userId, string type, string xmlEntry)
		{
			ValidateUser(userName);
			// A single DateTime.Now read feeds both Date and Time, so the day and the time of day
			// cannot disagree around midnight.
			DateTime now = DateTime.Now;
			return new ExportableAuditTrailEntry
			{
				Date = now.Date,
				Time = now,
				UserName = userName,
				UserId = userId,
				Type = type,
				Value = xmlEntry
			};
		}

		protected override IHasLogRecords Deserialize(Stream stream)
		{
			// The whole stream is read as the AuditTrail model, whose records are then turned into
			// exportable ones by GetExportableRecord.
			return ModelSerializer.DeserializeStream<Data.Models.AuditTrail>(stream, true);
		}

		protected override IExportableLogRecord GetExportableRecord(ILogRecord record)
		{
			ExportableAuditTrailEntry exportableAuditTrailEntry = new ExportableAuditTrailEntry();
			// Stored records are plain AuditTrailEntry objects, and copying their properties into
			// an ExportableAuditTrailEntry gives them ToXML and ToCSV; the cast throws if another
			// record type arrives.
			ModelExtensions.CopyObjectProperties<AuditTrailEntry>((AuditTrailEntry)record, exportableAuditTrailEntry);
			return exportableAuditTrailEntry;
		}

		protected override IExportable GetExportableHeader()
		{
			return new ExportableAuditTrailHeader();
		}

		void ISecurityLog.Initialise(string logFilePath, LogFileInitFrequency initFreq)
		{
			Initialise(logFilePath, initFreq);
		}

		void ISecurityLog.ExportLogAsXml(string outputFileName)
		{
			ExportLogAsXml(outputFileName);
		}

		IExportableRecordCollection ISecurityLog.EnumerateRecords(LogRecordFilter logRecordFilter)
		{
			return EnumerateRecords(logRecordFilter);
		}

		void ISecurityLog.DeleteRecords(LogRecordFilter logRecordFilter)
		{
			DeleteRecords(logRecordFilter);
		}

		void ISecurityLog.DeleteAll()
		{
			DeleteAll();
		}

		private const string AuditTrailSchemaName = "AuditTrail";
	}
}
