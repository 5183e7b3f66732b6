/*
 * Keeps an append-only XML log split across several files, with a master file that lists each log
 * file by name together with a checksum of its content. Initialise resolves the paths and loads
 * the master file, or re-creates it when it is unreadable or its checksum does not match. Each new
 * entry is written to the newest log file, or to a new file once the configured period has passed.
 * The file's checksum is then recomputed and the master is saved. Master-file work runs under a
 * named system-wide mutex, one per concrete type, so separate processes take turns; export and
 * validation re-check every file against its recorded checksum.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Xml;
using Unity;
using NormeRex.PlugIns.Interfaces.Security;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Common.Logs
{
    /// <summary>
    /// Derived classes must call Initialise before logging, and AddLogEntry also requires
    /// _isInitialised to be true; the in-memory master (_logMaster) is the shared state every
    /// operation reads and rewrites.
    /// </summary>
    public abstract class SimpleXmlLogBase : IDisposable
    {
        private readonly IUnityContainer _container;

        #region Defines
        /// <summary>
        /// Number of attempts AppendLogAttempt makes; with the 250 ms base wait doubling each time,
        /// a run that fails every attempt sleeps 250, 500 and 1000 ms in turn.
        /// </summary>
        private const int LOG_ADD_RETRY_COUNT = 3;
        private const int LOG_ADD_RETRY_WAIT_MILLSECS = 250;
        /// <summary>
        /// Timeout for acquiring the cross-process mutex; if it expires, the operation is skipped
        /// rather than blocking the caller.
        /// </summary>
        private const int LOG_ACPRD_MILLSECS = 1500;
        #endregion Defines

        protected bool _isInitialised;
        private string _masterFileName;
        /// <summary>
        /// In-memory copy of the master file; its Log array is kept non-null by
        /// EnsureMasterLogLoaded and replaced, not mutated, when entries are added.
        /// </summary>
        private LogMaster _logMaster;
        private LogFileInitFrequency _fileInitFrequency;
        private string _fileExtension;
        private string _logPath = "";
        /// <summary>
        /// Named mutex shared by every process that uses the same concrete type, so their writes to
        /// the master and log files are serialised.
        /// </summary>
        private readonly Mutex _millLog;
        protected readonly ProtectedFileSerializer _serializer;
        private bool _isDisposed;

        protected SimpleXmlLogBase(IUnityContainer container)
        {
            if (container == null)
                throw new ArgumentNullException("container");

            _container = container;

            _serializer = container.Resolve<ProtectedFileSerializer>();

            // Allow World Sid to use the object. With default access policy, administrator
            // who did not run application in elevated mode would not be able to use it.
            var mutexSecurity = new MutexSecurity();
            // Synchronize is needed to wait on the mutex and Modify to release it; granting both
            // to everyone lets processes running under other accounts share the same lock.
            mutexSecurity.AddAccessRule(new MutexAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                MutexRights.Synchronize | MutexRights.Modify,
                AccessControlType.Allow));

            bool createdNew;
            // The doubled braces yield literal braces, so a type named AuditLog gives the name
            // Global\{AuditLog}; the Global prefix makes it visible across sessions, and
            // createdNew is not used.
            _millLog = new Mutex(false, string.Format(@"Global\{{{0}}}", GetType().Name), out createdNew, mutexSecurity);
        }

        ~SimpleXmlLogBase()
        {
            // Finalizer path: only the mutex is touched, since it is the sole resource this class
            // owns.
            Dispose(false);
        }

        #region Properties
        #endregion Properties

        #region Initialisation

        protected void Initialise(
            string logFolder, string masterFileName,
            string extension, LogFileInitFrequency fileInitFrequency)
        {
            Logger.Write.Debug(string.Format("Security logger ({0}) initialize ({1}, {2}, {3})",
                GetType(), logFolder, masterFileName, fileInitFrequency));
            _fileExtension = extension;
            _fileInitFrequency = fileInitFrequency;

            // A relative master name is placed under logFolder, for example C:\Logs with
            // master.xml gives C:\Logs\master.xml; a rooted name instead defines the log folder as
            // its own directory.
            if (!Path.IsPathRooted(masterFileName))
            {
                _logPath = logFolder;
                _masterFileName = Path.GetFullPath(Path.Combine(logFolder, masterFileName));
            }
            else
            {
                _masterFileName = Path.GetFullPath(masterFileName);
                _logPath = Path.GetDirectoryName(_masterFileName);
            }

            // Loads or rebuilds the master immediately, so later calls find _logMaster set as long
            // as the mutex was obtained.
            EnsureMasterLogLoaded();
        }

        private void EnsureMasterLogLoaded()
        {
            // Runs under the mutex; if the lock is not obtained within the timeout, _logMaster
            // keeps whatever value it had before.
            IsolateInstanceAction(() =>
            {
                _logMaster = null;

                try
                {
                    if (File.Exists(_masterFileName))
                        _logMaster = _serializer.Deserialize<LogMaster>(_masterFileName);

                    // A master that deserialises but whose name-list hash does not match is
                    // treated the same as a missing file.
                    if (_logMaster != null && !IsMasterFileConsistent())
                    {
                        Logger.Write.Error(string.Format("Master file {0} checksum is not correct. The file will be re-created.", _masterFileName));
                        _logMaster = null;
                    }
                }
                catch (Exception e)
                {
                    Logger.Write.Error(string.Format("Log master file at {0} is missing or corrupted. The file will be re-created.", _masterFileName), e);
                    _logMaster = null;
                }

                if (_logMaster == null)
                    _logMaster = CreateNewMasterLog();

                // Guarantees a non-null Log array, so callers can enumerate it without null
                // checks.
                _logMaster.Log = _logMaster.Log ?? new LogMasterLog[0];
            });
        }

        private LogMaster CreateNewMasterLog()
        {
            try
            {
                // An existing master is moved aside, for example to master_backup.xml or
                // master_backup (1).xml, before a fresh empty one is written. A failed move is
                // logged, and the new master is written anyway.
                if (File.Exists(_masterFileName))
                {
                    var nameWithoutExtension = Path.GetFileNameWithoutExtension(_masterFileName);
                    var originalNameExtension = Path.GetExtension(_masterFileName);
                    var backupFileName = GetNextAvailableUniqueName(_logPath, string.Format("{0}_backup", nameWithoutExtension), originalNameExtension, true);
                    File.Move(_masterFileName, backupFileName);
                }
            }
            catch (Exception exc)
            {
                Logger.Write.Error(exc);
            }

            var log = new LogMaster
            {
                Log = new LogMasterLog[0],
                Extension = _fileExtension
            };

            try
            {
                // A failed write is only logged, and the new master is still returned and used in
                // memory.
                _serializer.Serialize(_masterFileName, log);
            }
            catch (Exception exc)
            {
                Logger.Write.Error(exc);
            }

            return log;
        }

        /// <summary>
        /// With noBrackets the first candidate has no suffix and later ones use (1), (2) and so on;
        /// without it the numbering starts at (1). The first name that does not yet exist is
        /// returned.
        /// </summary>
        private static string GetNextAvailableUniqueName(string dir, string nameWithoutExtension, string extension, bool noBrackets = false)
        {
            string fullPath;

            var counter = noBrackets ? 0 : 1;
            var counterSuffix = noBrackets ? "" : string.Format(" ({0})", counter);

            do
            {
                fullPath = Path.Combine(dir, string.Format("{0}{1}{2}", nameWithoutExtension, counterSuffix, extension));

                counter++;
                counterSuffix = string.Format(" ({0})", counter);
            } while (File.Exists(fullPath));

            return fullPath;
        }
        #endregion Initialisation

        #region Log management

        /// <summary>
        /// Each log file's text is verified against its recorded checksum and copied raw, without
        /// re-parsing, inside one root element. A file that fails verification throws out of the
        /// export, leaving the target file incomplete.
        /// </summary>
        protected void ExportLogRoutine(string filePath, string rootTagName)
        {
            EnsureMasterLogLoaded();
            var xmlExportSettings = new XmlWriterSettings
            {
                Indent = true,
                Encoding = Encoding.Unicode,
                ConformanceLevel = ConformanceLevel.Document,
                CloseOutput = true,
                NewLineHandling = NewLineHandling.Entitize
            };

            // FileMode.Create truncates an existing export file; CloseOutput makes the writer
            // close the stream as well.
            using (var fs = File.Open(filePath, FileMode.Create, FileAccess.Write))
            using (var w = XmlWriter.Create(fs, xmlExportSettings))
            {
                w.WriteStartDocument();
                w.WriteStartElement(rootTagName);
                w.WriteRaw(xmlExportSettings.NewLineChars);

                foreach (var logFilesItem in _logMaster.Log)
                {
                    var logFileContent = GetContentOfLogFileNamed(logFilesItem);
                    w.WriteRaw(logFileContent);
                }

                w.WriteEndElement();
                w.WriteEndDocument();
            }
        }

        /// <summary>
        /// Verifies every listed file. A failing file is reported through detailsProducer and, when
        /// recoverReportedFiles is set, its current content is accepted by re-hashing it and saving
        /// the master.
        /// </summary>
        internal void ValidateLogFiles(bool recoverReportedFiles, Action<string> detailsProducer = null)
        {
            EnsureMasterLogLoaded();
            foreach (var logFilesItem in _logMaster.Log)
            {
                try
                {
                    var fileItemContent = GetContentOfLogFileNamed(logFilesItem);
                }
                catch (Exception exc)
                {
                    if (detailsProducer != null)
                        detailsProducer.Invoke(string.Format("Log partial file name: {0}; Exc: {1}",
                            logFilesItem.Name, exc));

                    if (recoverReportedFiles)
                        RecomputeAndSaveChecksumForRespectiveMasterLogItem(logFilesItem);
                }
            }
        }

        #endregion Log management

        #region Logging
        /// <summary>
        /// Deletes each listed file through the serializer's impersonated file action and then
        /// resets the master to an empty state. A missing file throws before the master is cleared,
        /// so any files already deleted stay listed.
        /// </summary>
        public virtual void DeleteAll()
        {
            foreach (var logFilesItem in _logMaster.Log)
            {
                var fullPath = GetLogFileFullPath(logFilesItem);

                if (!File.Exists(fullPath))
                    throw new InconsistentLogConfigurationException("Log file was not found", fullPath, null);

                _serializer.ImpersonateFileAction(File.Delete, fullPath);
            }

            _logMaster.Log = new LogMasterLog[0];
            // An empty checksum is what IsMasterFileConsistent requires when the list is empty,
            // and the default creation date forces a new log file on the next entry.
            _logMaster.MasterChecksum = "";
            _logMaster.NewestLogFileCreated = new DateTime();

            SaveMasterLog();
        }

        /// <summary>
        /// Appending and saving the master run together under the mutex, so another process cannot
        /// see a log file whose checksum is out of date. The master is saved even if every append
        /// attempt failed.
        /// </summary>
        protected void QueueAddLogEntry(Action<XmlWriter> logWriter)
        {
            IsolateInstanceAction(() =>
            {
                // need to take scope - target of lambda is unsafe
                var localLW = logWriter;

                AppendLogAttempt(AddLogEntry, localLW);
                SaveMasterLog();
            });
        }

        /// <summary>
        /// Tries to perform action with log.
        /// </summary>
        /// <param name="logAction">The log action.</param>
        /// <param name="logWriter">The log writer.</param>
        private void AppendLogAttempt(Action<Action<XmlWriter>> logAction, Action<XmlWriter> logWriter)
        {
            var retryCount = LOG_ADD_RETRY_COUNT;
            var waitingPeriod = LOG_ADD_RETRY_WAIT_MILLSECS;

            while (retryCount > 0)
            {
                try
                {
                    // After the last failed attempt the loop ends without rethrowing, so the
                    // caller only sees the logged errors.
                    logAction.Invoke(logWriter);
                    Logger.Write.Debug("AppendLogAttempt was a success.");
                    return; //success
                }
                catch (Exception e)
                {
                    Logger.Write.Error(string.Format("AppendLogAttempt ({0} left) has failed.", retryCount), e);
                    Thread.Sleep(waitingPeriod); //wait
                    waitingPeriod = waitingPeriod * 2; //extend the waiting perion
                    retryCount--;
                }
            }
        }

        /// <summary>
        /// Runs final log record generation routine.
        /// </summary>
        /// <param name="logWriter">The log writer.</param>
        private void AddLogEntry(Action<XmlWriter> logWriter)
        {
            var settings = new XmlWriterSettings
            {
                Encoding = Encoding.Unicode,
                OmitXmlDeclaration = true,
                ConformanceLevel = ConformanceLevel.Fragment,
            };

            // The Monitor adds in-process serialisation on this instance on top of the
            // cross-process mutex held by the caller.
            CheckIsInitialized();
            Monitor.Enter(this);

            try
            {
                // May append a new log entry to the master, which SaveMasterLog in
                // QueueAddLogEntry later persists.
                var currentLog = GetOrCreateLastLogItem();
                var filePath = GetLogFileFullPath(currentLog);
                string newWrittenText = "";

                _serializer.ImpersonateFileAction(path =>
                {
                    using (var filestream = File.Open(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                    using (var streamreader = new StreamReader(filestream))
                    using (var xmlWriter = XmlWriter.Create(filestream, settings))
                    {
                        // The new fragment is appended at the end of the file. The stream is then
                        // rewound so the reader returns the whole file, and the checksum covers
                        // all entries in the file, not only the new one.
                        var seekIndexBefore = filestream.Seek(0, SeekOrigin.End);
                        logWriter(xmlWriter);
                        xmlWriter.Flush();
                        var seekIndexAfter = filestream.Seek(0, SeekOrigin.Begin);

                        newWrittenText = streamreader.ReadToEnd();
                    }
                }, filePath);

                // An empty result means nothing reached the file, which counts as a failure so
                // that AppendLogAttempt retries.
                if (string.IsNullOrEmpty(newWrittenText))
                    throw new Exception("Log record was not added.");

                currentLog.Checksum = HashOps.CreateStringHash(newWrittenText);

                Logger.Write.Debug(string.Format("Log entry added to file {0}, new checksum: {1}.", currentLog.Name, currentLog.Checksum));
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion Logging

        #region Log internals
        /// <summary>
        /// Reads the file through the serializer and stores its hash as the accepted checksum,
        /// saving the master straight away.
        /// </summary>
        private void RecomputeAndSaveChecksumForRespectiveMasterLogItem(LogMasterLog logItem)
        {
            var filePath = GetLogFileFullPath(logItem);

            var fileContent = _serializer.ReadText(filePath);
            RecomputeAndSaveChecksumForRespectiveMasterLogItem(logItem, fileContent);
        }

        private void RecomputeAndSaveChecksumForRespectiveMasterLogItem(LogMasterLog logItem, string logFileContent)
        {
            if (string.IsNullOrEmpty(logFileContent))
                logItem.Checksum = "";

            logItem.Checksum = HashOps.CreateStringHash(logFileContent);
            SaveMasterLog();
        }

        private LogMasterLog GetOrCreateLastLogItem()
        {
            // The last listed file is reused while the period check passes; otherwise a fresh
            // GUID-named file entry is added.
            var masterLog = _logMaster.Log.LastOrDefault();

            if (!IsMasterLogRecordFitting())
                masterLog = CreateNewMasterLog2();

            return masterLog;
        }

        private string GetLogFileFullPath(LogMasterLog logInMasterLog)
        {
            return Path.Combine(_logPath, logInMasterLog.Name).EnshureExtension(".", _logMaster.Extension);
        }

        private string GetContentOfLogFileNamed(LogMasterLog logInMasterLog)
        {
            // A null entry means the master lists no current file, which is reported as an
            // inconsistency.
            if (logInMasterLog == null)
                throw new InconsistentLogConfigurationException("Current log file is not recorded in master log", "", null);

            var filePath = GetLogFileFullPath(logInMasterLog);
            var logFileContent = _serializer.ReadText(filePath);

            // An empty file with a non-empty checksum suggests the content was cleared or
            // replaced, and is reported separately from a hash mismatch.
            if (string.IsNullOrEmpty(logFileContent))
            {
                if (!string.IsNullOrEmpty(logInMasterLog.Checksum))
                    throw new InconsistentLogConfigurationException("Checksum is present, but log file is empty. It might be cleared or replaced", filePath, null);
            }

            if (!HashOps.IsHashValid(logFileContent, logInMasterLog.Checksum))
                throw new InconsistentLogConfigurationException("Log file is corrupted", filePath, null);

            return logFileContent;
        }

        /// <summary>
        /// The period is measured in UTC from NewestLogFileCreated. With OncePerDay and a file
        /// created at 10:00, entries up to just before 10:00 the next day reuse it. Any other
        /// frequency leaves the threshold at the creation time, so nearly every entry gets a new
        /// file.
        /// </summary>
        private bool IsMasterLogRecordFitting()
        {
            var lastLog = _logMaster.NewestLogFileCreated;
            DateTime logTresholdDate = lastLog;

            switch (_fileInitFrequency)
            {
                case LogFileInitFrequency.OncePerDay:
                    logTresholdDate = lastLog.AddDays(1);
                    break;
                case LogFileInitFrequency.OncePerWeek:
                    logTresholdDate = lastLog.AddDays(7);
                    break;
                case LogFileInitFrequency.OncePerMonth:
                    logTresholdDate = lastLog.AddMonths(1);
                    break;
            }

            return DateTime.UtcNow.CompareTo(logTresholdDate) < 0;
        }

        private LogMasterLog CreateNewMasterLog2()
        {
            // A GUID name avoids clashes between files without checking the folder.
            var logFileName = Guid.NewGuid().ToString();
            var logFileItem = new LogMasterLog { Name = logFileName, Checksum = "" };

            _logMaster.Log = _logMaster.Log.Union(new[] { logFileItem }).ToArray();
            _logMaster.NewestLogFileCreated = DateTime.UtcNow;
            // The master checksum covers only the concatenated file names, so it must be
            // recomputed every time the list changes.
            _logMaster.MasterChecksum = CreateMasterLogHashForStringConversion();

            return logFileItem;
        }

        private string CreateMasterLogHashForStringConversion()
        {
            return HashOps.CreateStringHash(GetContentForMasterLogHash());
        }

        private bool IsMasterFileConsistent()
        {
            var masterFileHashIsValid = false;

            // An empty list is consistent only with an empty checksum, which matches the state
            // DeleteAll and CreateNewMasterLog produce.
            if (_logMaster.Log == null || _logMaster.Log.Length == 0)
                masterFileHashIsValid = String.IsNullOrEmpty(_logMaster.MasterChecksum);
            else
                masterFileHashIsValid = HashOps.IsHashValid(GetContentForMasterLogHash(), _logMaster.MasterChecksum);

            return masterFileHashIsValid;
        }

        private string GetContentForMasterLogHash()
        {
            var builder = "";
            // Names are joined with no separator, so entries named a and bc hash the same as ab
            // and c.
            return string.Join(builder, _logMaster.Log.Select(x => x.Name));
        }

        private void SaveMasterLog()
        {
            Logger.Write.Debug(string.Format("SaveMasterLog ({0}).", GetType()));

            try
            {
                // Failures are logged and swallowed, leaving the in-memory master ahead of the
                // file until the next successful save.
                _serializer.Serialize(_masterFileName, _logMaster);
                Logger.Write.Debug(string.Format("Master file saved to {0}.", _masterFileName));
            }
            catch (Exception e)
            {
                Logger.Write.Error(string.Format("Exception occurred while writing data to {0}.", _masterFileName), e);
            }
        }
        #endregion Log internals

        #region Background infrastructure

        /// <summary>
        /// Exceptions thrown by the operation are logged and not rethrown, so callers cannot tell
        /// success from failure. The mutex is released in finally only when it was actually
        /// obtained.
        /// </summary>
        private void IsolateInstanceAction(Action isolatedOperation)
        {
            if (_isDisposed)
            {
                Logger.Write.Error("Isolated Masterfile operation is requested after the log is disposed.");
                return;
            }

            if (isolatedOperation == null) throw new ArgumentNullException("operation");

            var lockWasEnqueued = false;

            try
            {
                try
                {
                    lockWasEnqueued = _millLog.WaitOne(LOG_ACPRD_MILLSECS);
                }
                catch (AbandonedMutexException)
                {
                    //The containg process is terminated forcefully, quite possible in the middle fo the operation.
                    //In this case untill we are isolating the locked code, we can continue operation - there is no parallel instance working
                    Logger.Write.Error("Abandoned mutex.");
                    lockWasEnqueued = true;
                }

                if (lockWasEnqueued)
                {
                    Logger.Write.Debug("Mutex ownership was acqured successfully. Executing masterfile operation.");
                    isolatedOperation.Invoke();
                }
                else
                    Logger.Write.Warn("Unable to acquire mutex ownership, the operation will not be logged.");
            }
            catch (Exception exc)
            {
                Logger.Write.Error("Security logging operation failed.", exc);
            }
            finally
            {
                if (lockWasEnqueued)
                {
                    _millLog.ReleaseMutex();
                    Logger.Write.Debug("Masterfile operation.ReleaseMutex");
                }

                Logger.Write.Debug("Masterfile operation has completed.");
            }
        }

        private void CheckIsInitialized()
        {
            if (!_isInitialised)
                throw new Exception("The object was not initialised");
        }
        #endregion Background infrastructure

        #region Disposable pattern
        void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;

            Logger.Write.Debug(string.Format("Security logger ({0}) is being disposed (disposing: {1}).", GetType(), disposing));

            // Waiting for ownership first means a holder in another thread or process finishes its
            // operation, within the timeout, before the handle is closed.
            if (_millLog.WaitOne(LOG_ACPRD_MILLSECS))
                _millLog.ReleaseMutex();

            _millLog.Dispose();

            // Once this flag is set, IsolateInstanceAction refuses further operations, and
            // repeated Dispose calls return early.
            _isDisposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion Disposable pattern
    }
}
