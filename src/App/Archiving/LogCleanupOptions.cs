/*
 * Immutable settings for one log cleanup run, created only through the two factory methods because
 * the constructor is private. One factory keeps a given cutoff date. The other sets AllEntries and
 * fills the end date with the current time.
 */
using System;
using NormeRex.PlugIns.IO;

namespace App.Archiving
{
	internal class LogCleanupOptions
	{
		private readonly IFolder _targetFolder;

		private readonly DateTime _lastEntryDate;

		private readonly bool _allEntries;

		private readonly bool _deleteArchivedLogs;

		private LogCleanupOptions(IFolder targetFolder, DateTime lastEntryDate, bool allEntries, bool deleteArchivedLogs)
		{
			_targetFolder = targetFolder;
			_lastEntryDate = lastEntryDate;
			_allEntries = allEntries;
			_deleteArchivedLogs = deleteArchivedLogs;
		}

		public IFolder TargetFolder => _targetFolder;

		public DateTime EndDate => _lastEntryDate;

		public bool AllEntries => _allEntries;

		public bool DeleteArchivedLogs => _deleteArchivedLogs;

		public static LogCleanupOptions ForEndDate(IFolder targetFolder, DateTime lastEntryDate, bool deleteArchivedLogs)
		{
			return new LogCleanupOptions(targetFolder, lastEntryDate, false, deleteArchivedLogs);
		}

		public static LogCleanupOptions ForAllEntries(IFolder targetFolder, bool deleteArchivedLogs)
		{
			// EndDate takes the local time at the moment of creation, so two instances built here
			// usually differ in EndDate.
			return new LogCleanupOptions(targetFolder, DateTime.Now, true, deleteArchivedLogs);
		}
	}
}
