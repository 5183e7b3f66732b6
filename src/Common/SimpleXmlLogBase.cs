/*
 * Keeps a set of XML log files described by a master file, which lists each log's name and content
 * checksum plus one checksum over all the names. Initialise fixes the folder and master path and
 * loads the master. GetCurrentLog and ExportLogRoutine reload the master from disk before use,
 * while DeleteAll works on the copy already held. An unreadable master, a checksum mismatch, a
 * missing log file or a failed master save raises InconsistentLogConfigurationException. When a
 * new log starts, the name list and master checksum are rewritten and the master is saved at once.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using Common.Helpers;
using Common.Logs;
using NormeRex.Security.Common;
using NormeRex.PlugIns.Interfaces.Security;
using ProtectedFileSerializer = Common.Helpers.ProtectedFileSerializer;

namespace Common
{
    public abstract class SimpleXmlLogBase
    {
        /// <summary>
        /// Directory that log names are resolved against in BuildLogFilePath; Initialise sets it.
        /// </summary>
        protected string _logFolder = "";

        protected string _masterFilePath;

        /// <summary>
        /// In-memory copy of the master file; after loading, its Log array is never null, because
        /// an absent list becomes empty.
        /// </summary>
        protected LogMaster _logMaster;

        /// <summary>
        /// Retry policy for PerformUnsafeOperationWithAttempts: three tries, with the wait starting
        /// at 100 ms and doubling after each failure.
        /// </summary>
        private const int AddEntryAttemptCount = 3;
        private const int AddEntryAttemptDelay = 100;

        protected LogFileInitFrequency _fileInitFrequency;

        public virtual void Initialise(string logFolder, string masterFileName, LogFileInitFrequency fileInitFrequency)
        {            
            _fileInitFrequency = fileInitFrequency;
            // A relative master name is placed under logFolder; a rooted one decides the folder
            // itself and logFolder is ignored, e.g. "D:\logs\master.xml" gives the folder
            // "D:\logs".
            if (!Path.IsPathRooted(masterFileName))
            {
                _logFolder = logFolder;
                _masterFilePath = Path.GetFullPath(Path.Combine(logFolder, masterFileName));
            }
            else
            {
                _masterFilePath = Path.GetFullPath(masterFileName);
                _logFolder = Path.GetDirectoryName(_masterFilePath);
            }
            // Loading throws at once if the master is unreadable or its checksum fails, so
            // configuration problems surface here rather than on the first write.
            LoadMasterFile();
        }

        private void LoadMasterFile()
        {
            try
            {
                _logMaster = ProtectedFileSerializer.Deserialize<LogMaster>(_masterFilePath);
                // A master with no Log elements can deserialize with a null array; replacing it
                // keeps the Length checks and foreach loops below from failing.
                _logMaster.Log = _logMaster.Log ?? new LogMasterLog[] { };
            }
            catch (Exception ex)
            {
                throw new InconsistentLogConfigurationException("Log master file is missing or corrupted", _masterFilePath, ex);
            }
            // Checked after the try block so a checksum failure is reported on its own and not
            // wrapped as a load error.
            if (!CheckMasterChecksum())
            {
                throw new InconsistentLogConfigurationException("Master file checksum is not correct.", _masterFilePath);
            }
        }

        protected void ExportLogRoutine(string filePath, string rootTagName)
        {
            // Reloads so the export reflects the master as it is now on disk, not the copy held
            // since the last call.
            LoadMasterFile();

            var writerSettings = new XmlWriterSettings
            {
                Indent = true,
                Encoding = Encoding.Unicode,
                ConformanceLevel = ConformanceLevel.Document,
                CloseOutput = true,
                NewLineHandling = NewLineHandling.Entitize
            };

            using (var textStream = File.Open(filePath, FileMode.Create, FileAccess.Write))
            using (XmlWriter writer = XmlWriter.Create(textStream, writerSettings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement(rootTagName);
                writer.WriteRaw(writerSettings.NewLineChars);
                foreach (var log in _logMaster.Log)
                {
                    var logFilePath = BuildLogFilePath(log);

                    if (!File.Exists(logFilePath))
                    {
                        throw new InconsistentLogConfigurationException("Log file was not found", logFilePath);
                    }
                    var xml = ProtectedFileSerializer.ReadText(logFilePath);
                    // Each log's text must match the checksum recorded in the master before it is
                    // copied; a mismatch stops the export with the output file already partly
                    // written.
                    if (!HashOps.IsHashValid(xml, log.Checksum))
                    {
                        throw new InconsistentLogConfigurationException("Log file is corrupted", logFilePath);
                    }
                    // Written raw, so each file's content goes in unescaped as children of the
                    // root element.
                    writer.WriteRaw(xml);
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }

        public virtual void DeleteAll()
        {
            foreach (var log in _logMaster.Log)
            {
                var logFilePath = BuildLogFilePath(log);

                if (!File.Exists(logFilePath))
                {
                    throw new InconsistentLogConfigurationException("Log file was not found", logFilePath);
                }
                using (ProtectedFileSerializer.CreateAccessHandle(logFilePath))
                {
                    File.Delete(logFilePath);
                }
            }

            // With no logs, an empty MasterChecksum is exactly what CheckMasterChecksum accepts,
            // and the default NewestLogFileCreated of year 1 makes the next GetCurrentLog start a
            // fresh log.
            _logMaster.Log = new LogMasterLog[] { };
            _logMaster.MasterChecksum = "";
            _logMaster.NewestLogFileCreated = new DateTime();
            SaveMasterLog();
        }

        /// <summary>
        /// Trace: if all three tries fail, the waits are 100, 200 and then 400 ms, and the last
        /// exception is rethrown after about 700 ms; a success on any try leaves through the break.
        /// </summary>
        protected void PerformUnsafeOperationWithAttempts(Action unsafeOperation)
        {
            var attemptCount = AddEntryAttemptCount;
            var attemptDelay = AddEntryAttemptDelay;
            while (attemptCount > 0)
            {
                try
                {
                    unsafeOperation();
                }
                catch (Exception)
                {
                    Thread.Sleep(attemptDelay);
                    attemptDelay *= 2;
                    attemptCount -= 1;
                    if (attemptCount == 0)
                    {
                        throw;
                    }
                    continue;
                }
                break;
            }
        }

        protected void UpdateLogFileChecksum(LogMasterLog logMasterLog)
        {
            string logFileContent;

            var logFilePath = BuildLogFilePath(logMasterLog);
            logFileContent = ProtectedFileSerializer.ReadText(logFilePath);
            if (string.IsNullOrEmpty(logFileContent))
            {
                logMasterLog.Checksum = "";
            }

            // Only the log's own checksum changes; the master checksum covers names alone, so it
            // is saved without being recomputed.
            logMasterLog.Checksum = HashOps.CreateStringHash(logFileContent);
            SaveMasterLog();
        }

        protected LogMasterLog GetCurrentLog()
        {
            // Reloaded on each call, so the expiry check and validation see the master as saved on
            // disk.
            LoadMasterFile();

            var lastLogFile = _logMaster.Log.LastOrDefault();

            // An expired period starts a new log without validating the old one; otherwise the
            // latest entry must match its recorded checksum.
            if (!IsLogUpToDate())
            {
                lastLogFile = CreateNewLog();
            }
            else
            {
                ValidateLogFile(lastLogFile);
            }
            return lastLogFile;
        }

        protected string BuildLogFilePath(LogMasterLog log)
        {
            // E.g. folder "C:\logs", name "abc" and extension "xml" give "C:\logs\abc.xml"; an
            // empty Extension still leaves the trailing dot.
            return Path.Combine(_logFolder, log.Name) + "." + _logMaster.Extension;
        }

        private void ValidateLogFile(LogMasterLog lastLogFile)
        {
            // Reached when the master lists no logs yet its period has not expired.
            if (lastLogFile == null)
            {
                throw new InconsistentLogConfigurationException("Current log file is not recorded in master log", "");
            }

            var logFilePath = BuildLogFilePath(lastLogFile);

            string logFileContent;
            logFileContent = ProtectedFileSerializer.ReadText(logFilePath);

            // An empty file passes this check only when no checksum was recorded, as for a log
            // just added by CreateNewLog.
            if (string.IsNullOrEmpty(logFileContent) && !string.IsNullOrEmpty(lastLogFile.Checksum))
            {
                throw new InconsistentLogConfigurationException("Checksum is present, but log file is empty. It might be cleared or replaced", logFilePath);
            }

            if (!HashOps.IsHashValid(logFileContent, lastLogFile.Checksum))
            {
                throw new InconsistentLogConfigurationException("Log file is corrupted", logFilePath);
            }
        }

        private bool IsLogUpToDate()
        {
            var newestLogFileCreated = _logMaster.NewestLogFileCreated;
            DateTime expirationDate;
            // Example with Day: a log created at 10:00 UTC on the 1st expires at 10:00 on the 2nd.
            // Any other frequency sets the expiry to the creation time, so the log already counts
            // as out of date.
            switch (_fileInitFrequency)
            {
                case LogFileInitFrequency.Day:
                    expirationDate = newestLogFileCreated.AddDays(1);
                    break;
                case LogFileInitFrequency.Week:
                    expirationDate = newestLogFileCreated.AddDays(7);
                    break;
                case LogFileInitFrequency.Month:
                    expirationDate = newestLogFileCreated.AddMonths(1);
                    break;
                default:
                    expirationDate = newestLogFileCreated;
                    break;
            }

            // Only times strictly before expiry count as current; at the exact expiry instant a
            // new log starts.
            return DateTime.UtcNow.CompareTo(expirationDate) < 0;
        }

        private LogMasterLog CreateNewLog()
        {
            var newFileName = Guid.NewGuid().ToString();
            var newLog = new LogMasterLog { Name = newFileName, Checksum = "" };
            // Union compares LogMasterLog by reference here, so the new entry is always kept and
            // placed last, where GetCurrentLog's LastOrDefault finds it.
            _logMaster.Log = _logMaster.Log.Union(new[] { newLog }).ToArray();
            _logMaster.NewestLogFileCreated = DateTime.UtcNow;
            // Recomputed because the name list changed; saving before returning keeps the file and
            // the in-memory master in step.
            _logMaster.MasterChecksum = CalculateMasterChecksum();
            SaveMasterLog();
            return newLog;
        }

        private string CalculateMasterChecksum()
        {
            string concatenatedFileNames = GetMasterChecksumOriginalString();
            return HashOps.CreateStringHash(concatenatedFileNames);
        }

        private bool CheckMasterChecksum()
        {
            bool result = false;
            // An empty list has nothing to hash, so it is valid only with a null or empty
            // checksum.
            if (_logMaster.Log.Length == 0)
            {
                result = string.IsNullOrEmpty(_logMaster.MasterChecksum);
            }
            else
            {
                string concatenatedLogs = GetMasterChecksumOriginalString();

                result = HashOps.IsHashValid(concatenatedLogs, _logMaster.MasterChecksum);
            }
            return result;
        }

        private string GetMasterChecksumOriginalString()
        {
            // Names are joined in array order with no separator, so reordering entries changes the
            // checksum; e.g. names "a" and "bc" give "abc".
            return string.Join("", _logMaster.Log.Select(l => l.Name));
        }
        private void SaveMasterLog()
        {            
            try
            {
                ProtectedFileSerializer.Serialize(_masterFilePath, _logMaster);
            }
            catch (Exception ex)
            {
                // Wrapped with the master path so a failed save raises the same exception type as
                // a failed load.
                throw new InconsistentLogConfigurationException("Unable to save master log file", _masterFilePath, ex);
            }
        }
    }
}
