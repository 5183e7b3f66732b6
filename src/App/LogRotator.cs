/*
 * Keeps a master model of rotating log files: the constructor loads it, GetCurrentLogFile either
 * reuses the last entry or creates a new empty file and appends its entry, and Dispose writes the
 * model back through the master service. Whether the last entry is reused depends on the
 * configured day, week or month frequency measured from NewestLogFileCreated. Every file operation
 * runs through the protected folder's Execute. Changes to the model are saved only when Dispose
 * runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NormeRex.PlugIns.IO;
using NormeRex.Security.Data.Models;
using NormeRex.Security.Logs;

namespace App
{
    internal class LogRotator : IDisposable
    {
        private readonly IProtectedFolder protectedFolder;
        private readonly LogMasterService masterFile;
        private readonly LogMaster model;

        public LogRotator(IProtectedFolder protectedFolder, LogMasterService masterFile)
        {
            if (protectedFolder is null) throw new ArgumentNullException(nameof(protectedFolder));

            this.protectedFolder = protectedFolder;
            this.masterFile = masterFile ?? throw new ArgumentNullException(nameof(masterFile));

            model = MasterFile.GetMaster();
        }

        private IProtectedFolder ProtectedFolder => protectedFolder;
        private LogMasterService MasterFile => masterFile;
        private LogMaster Model => model;

        public ProtectedLogFile GetCurrentLogFile()
        {
            // Returns null when the rotation period has elapsed or there are no entries. An entry
            // that fails IsValid also leads to a new file.
            LogMasterLog log = GetLastChecksedLogFileIfValid();
            if (log != null)
            {
                ProtectedLogFile logFile = new ProtectedLogFile(ProtectedFolder, log, ResolveLogFilePath(log));
                if (logFile.IsValid())
                    return logFile;
            }

            log = CreateNewLogEntry(CreateLogFileModel());

            return new ProtectedLogFile(ProtectedFolder, log, ResolveLogFilePath(log));
        }

        /// <summary>
        /// Lazy: a null Log yields nothing, and enumeration stops with an exception at the first
        /// entry whose file is not valid.
        /// </summary>
        public IEnumerable<ProtectedLogFile> EnumerateLogFiles()
        {
            foreach (LogMasterLog log in Model.Log ?? Enumerable.Empty<LogMasterLog>())
            {
                string filePath = ResolveLogFilePath(log);

                ProtectedLogFile log1 = new ProtectedLogFile(ProtectedFolder, log, filePath);
                if (!log1.IsValid())
                    throw new InconsistentLogConfigurationException("The log file is damaged or corrupted.", filePath);

                yield return log1;
            }
        }

        public void ClearLogFiles()
        {
            // If an invalid entry makes enumeration throw, the files before it are already deleted
            // and the model is left unchanged.
            foreach (ProtectedLogFile logFile in EnumerateLogFiles())
            {
                ProtectedFolder.Execute(path => { if (File.Exists(path)) File.Delete(path); }, logFile.FilePath);
            }

            ClearModel(Model);
        }

        private void ClearModel(LogMaster model)
        {
            model.Log = Array.Empty<LogMasterLog>();
            model.MasterChecksum = "";
            model.NewestLogFileCreated = default;
        }

        private LogMasterLog GetLastChecksedLogFileIfValid()
        {
            if (!CheckNewestFileCreated())
                return null;

            return Model.Log?.LastOrDefault();
        }

        /// <summary>
        /// True while the current UTC time is before the expiry. For example, with Week and a
        /// creation time T, the entry stays current until T plus seven days.
        /// </summary>
        private bool CheckNewestFileCreated()
        {
            DateTime begin = Model.NewestLogFileCreated;
            DateTime end = GetExpirationTime(begin);

            return DateTime.UtcNow.CompareTo(end) < 0;
        }

        private DateTime GetExpirationTime(DateTime begin)
        {
            switch (MasterFile.InitFrequency)
            {
                case LogFileInitFrequency.Day:
                    return begin.AddDays(1);
                case LogFileInitFrequency.Week:
                    return begin.AddDays(7);
                case LogFileInitFrequency.Month:
                    return begin.AddMonths(1);
            }

            // Any other frequency value never expires, so the last entry is reused indefinitely.
            return DateTime.MaxValue;
        }

        private LogMasterLog CreateNewLogEntry(LogMasterLog log)
        {
            LogMasterLog[] newLog = { log };
            // A null Log becomes a single-element array.
            Model.Log = Model.Log?.Concat(newLog).ToArray() ?? newLog;

            Model.NewestLogFileCreated = DateTime.UtcNow;
            // The checksum is computed only after Log and NewestLogFileCreated are both set.
            Model.MasterChecksum = LogHashing.ComputeChecksum(Model);
            return log;
        }

        private LogMasterLog CreateLogFileModel()
        {
            // The file name is random, and ResolveLogFilePath appends Model.Extension; the file is
            // created empty and its stream is closed at once.
            LogMasterLog log = new LogMasterLog { Name = Path.GetRandomFileName(), Checksum = "" };
            ProtectedFolder.Execute(logFilePath => File.Create(logFilePath).Close(), ResolveLogFilePath(log));

            return log;
        }

        private string ResolveLogFilePath(LogMasterLog log) => Path.Combine(MasterFile.LogFolder, $"{log.Name}.{Model.Extension}");

        /// <summary>
        /// This is the only place the model is saved.
        /// </summary>
        public void Dispose() => MasterFile.SaveMaster(Model);
    }
}
