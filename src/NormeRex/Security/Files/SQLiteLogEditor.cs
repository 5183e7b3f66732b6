/*
 * Reads, writes and deletes login logs and audit trails as SQLite files inside a protected folder.
 * Each public operation runs its file work through the folder's Execute method. Exports read every
 * row of the Logs table, map each row to a model entry and sort the entries by time. Writes
 * replace the whole file with a fresh table. Timestamps are split into Date and Time on read and
 * joined again on write.
 */
#region Using Directives
using System;
using System.IO;
using System.Linq;
using NormeRex.PlugIns;
using SQLite;
using NormeRex.Data;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using NormeRex.PlugIns.IO;
using JetBrains.Annotations;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.SQLite;
#endregion

namespace NormeRex.Security.Files
{
  using AuditTrail = NormeRex.Security.Data.Models.AuditTrail;
  using LoginLog = NormeRex.Security.Data.Models.LoginLog;
  using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
  #region Class SQLiteLogEditor
  // ReSharper disable once InconsistentNaming
  [Serializable]
  class SQLiteLogEditor : SQLiteGatewayBase, ILogEditor, ILogReader, ILogWriter
  {
    #region Constants
    const string Password = "DATABASE_PASSWORD_PLACEHOLDER";
    #endregion

    #region Constructors
    /// <summary>
    /// Rejects a null folder; the log may be null and is passed on to the base.
    /// </summary>
    public SQLiteLogEditor (IProtectedFolder protectedFolder, [CanBeNull]ILog log)
      : base(log)
    {
      if (protectedFolder == null)
        throw new ArgumentNullException(nameof(protectedFolder));

      ProtectedFolder = protectedFolder;
    }
    #endregion


    #region Private properties
    IProtectedFolder ProtectedFolder { get; }
    /// <summary>
    /// Every database path is joined onto this folder; Path.Combine returns the file name unchanged
    /// if that name is already rooted.
    /// </summary>
    string FolderPath => ProtectedFolder.Folder.Path;
    #endregion
    
    #region Read operations
    public LoginLog ExportLoginLogs (string sourceFileName)
    {
      return new LoginLog
      {
        Operation = ProtectedFolder.Execute
        (
          () => ReadLogs<LoginLogRecord, LoginLogOperation>(sourceFileName, op =>
          {
            // FromBinary reverses the ToBinary value written by WriteLogs, so the DateTime kind is
            // kept along with the ticks.
            var timestamp = DateTime.FromBinary(op.Timestamp);
            // The stored text is parsed without regard to case; a null or unknown type becomes
            // Error, so the export does not fail.
            var operationType = Enum.TryParse(op.Type, true, out LoginLogOperationType result) ? result : LoginLogOperationType.Error;
            return new LoginLogOperation
            {
              Date = timestamp.Date,
              Time = timestamp,
              UserId = op.UserId,
              UserName = op.UserName,
              Type = operationType,
              Success = op.Success,
              Description = op.Description
            };
          })
        )
      };
    }

    public AuditTrail ExportAuditTrail (string sourceFileName)
    {
      return new AuditTrail
      {
        Entry = ProtectedFolder.Execute
        (
          () => ReadLogs<AuditTrailRecord, AuditTrailEntry>(sourceFileName, op =>
          {
            var timestamp = DateTime.FromBinary(op.Timestamp);
            return new AuditTrailEntry
            {
              Date = timestamp.Date,
              Time = timestamp,
              UserId = op.UserId,
              UserName = op.UserName,
              Type = op.Type,
              Value = op.Entry
            };
          })
        )
      };
    }

    /// <summary>
    /// Returns null, not an empty array, when the file does not exist, so the export property is
    /// then null. Otherwise all rows are loaded and mapped, then sorted in memory by Time, which
    /// carries both the date and the time of day.
    /// </summary>
    TTarget [] ReadLogs<TTable, TTarget> ([NotNull] string fileName, Func<TTable, TTarget> map) where TTable : LogRecordBase, new() where TTarget : ILogRecord
    {
      var connectionString = CreateConnectionString(fileName);
      if (!File.Exists(connectionString.DatabasePath))
        return null;

      using (var con = new SQLiteConnection(connectionString))
      {
        var query = con.Table<TTable>().Select(map);
        return query.OrderBy(l => l.Time).ToArray();
      }
    }
    #endregion

    #region Write operations
    public void WriteLoginLogs (LoginLog log, string targetFileName)
    {
      WriteLogs(targetFileName, log.Operation, op => new LoginLogRecord
      {
        Id = Guid.NewGuid(),
        Timestamp = op.Date.Add(op.Time.TimeOfDay).ToBinary(),
        UserId = op.UserId,
        UserName = op.UserName,
        Type = op.Type.ToString(),
        Success = op.Success,
        Description = op.Description
      });
    }

    public void WriteAuditTrail (AuditTrail log, string targetFileName)
    {
      WriteLogs(targetFileName, log.Entry, entry => new AuditTrailRecord
      {
        Id = Guid.NewGuid(),
        Timestamp = entry.Date.Add(entry.Time.TimeOfDay).ToBinary(),
        UserId = entry.UserId,
        UserName = entry.UserName,
        Type = entry.Type,
        Entry = entry.Value
      });
    }

    void WriteLogs<TTable, T>(string targetFileName, T [] logs, Func<T, TTable> map) where TTable : LogRecordBase, new()
    {
      // The delegate returns null only to fit the generic Execute overload, and the result is not
      // used afterwards.
      var routineResult = ProtectedFolder.Execute<string>(() =>
      {
        var connectionString = CreateConnectionString(targetFileName);
        // Any existing file is removed first, so writing replaces the whole log instead of
        // appending to it.
        if (File.Exists(connectionString.DatabasePath))
          File.Delete(connectionString.DatabasePath);

        File.Create(connectionString.DatabasePath).Close();
        using (var con = new SQLiteConnection(connectionString))
        {
          // Write-ahead logging creates the -wal and -shm side files that DeleteLogs also removes.
          con.EnableWriteAheadLogging();
          var table = con.CreateTable<TTable>();
          // A null log array still leaves an empty database file with the table created.
          if (logs == null)
            return null;

          foreach (var l in logs)
            con.Insert(map(l));
          return null;
        }
      });
    }

    public void DeleteLoginLog (string targetFileName)
    {
      DeleteLogs(targetFileName);
    }
    public void DeleteAuditTrail (string targetFileName)
    {
      DeleteLogs(targetFileName);
    }

    void DeleteLogs(string targetFileName)
    {
      // Unlike reads and writes, the path is built outside Execute, and only the deletion itself
      // runs inside it.
      var file = Path.Combine(FolderPath, targetFileName);
      ProtectedFolder.Execute(DeleteDatabaseFiles, file);

      void DeleteDatabaseFiles(string fileName)
      {
        // File.Delete does nothing for a missing file, so absent side files do not cause an error.
        File.Delete(fileName);
        File.Delete(fileName + "-wal");
        File.Delete(fileName + "-shm");
      }
    }
    #endregion

    #region Private methods

    SQLiteConnectionString CreateConnectionString (string fileName)
    {      
      // The second argument makes sqlite-net store DateTime values as ticks, and the constant is
      // passed as the database key.
      return new SQLiteConnectionString(Path.Combine(FolderPath, fileName), true
        , Password);
    }
    #endregion

  }
  #endregion
}
