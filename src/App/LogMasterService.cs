/*
 * Keeps a master file, stored through a protected folder, that lists log entries and holds a
 * checksum over their names. Initialize must run first: it resolves the file path against the
 * configuration folder and stores the entry extension and init frequency. GetMaster loads and
 * verifies the file. If the file is missing or fails verification, GetMaster moves any bad file
 * aside and saves a new empty master. Only CreateWriter checks that Initialize has run before
 * handing the folder and this service to a LogRotator.
 */
using System;
using System.IO;
using NormeRex;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using NormeRex.Security.Logs;

namespace App
{
    internal class LogMasterService
    {
        private readonly IProtectedFolder _protectedFolder;
        private readonly IConfigurationFilesGateway _configurationFilesGateway;
        private readonly ILog _log;
        private bool _isInitialized;
        /// <summary>
        /// Absolute path of the master file, null until Initialize runs; GetMaster, SaveMaster and
        /// the backup all read it without checking.
        /// </summary>
        private string _filePath;
        private string _entryExtension;
        private LogFileInitFrequency _initFrequency;
        private string _logFolder;

        public LogMasterService(IProtectedFolder protectedFolder, IConfigurationFilesGateway configurationFilesGateway, ILog log)
        {
            _protectedFolder = protectedFolder ?? throw new ArgumentNullException(nameof(protectedFolder));
            _configurationFilesGateway = configurationFilesGateway ?? throw new ArgumentNullException(nameof(configurationFilesGateway));
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        private IProtectedFolder ProtectedFolder => _protectedFolder;

        private IConfigurationFilesGateway ConfigurationFilesGateway => _configurationFilesGateway;

        private ILog Log => _log;

        private bool IsInitialized
        {
            get
            {
                return _isInitialized;
            }
            set
            {
                _isInitialized = value;
            }
        }

        private string FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                _filePath = value;
            }
        }

        private string EntryExtension
        {
            get
            {
                return _entryExtension;
            }
            set
            {
                _entryExtension = value;
            }
        }

        public LogFileInitFrequency InitFrequency
        {
            get
            {
                return _initFrequency;
            }
            private set
            {
                _initFrequency = value;
            }
        }

        public string LogFolder
        {
            get
            {
                return _logFolder;
            }
            private set
            {
                _logFolder = value;
            }
        }

        /// <summary>
        /// Each read goes to disk through GetMaster, so it can back up or create the master file as
        /// a side effect.
        /// </summary>
        private LogMaster Master => GetMaster();

        public void Initialize(string filePath, string extension, LogFileInitFrequency initFrequency)
        {
            // Cleared first and set again only after every setting is stored, so a throw part-way
            // (for example from Path.GetFullPath on a bad path) leaves CreateWriter refusing to
            // run.
            IsInitialized = false;
            FilePath = ResolvePath(filePath);
            LogFolder = Path.GetDirectoryName(FilePath);
            EntryExtension = extension;
            InitFrequency = initFrequency;
            IsInitialized = true;
        }

        public LogRotator CreateWriter()
        {
            EnsureInitialized();
            return new LogRotator(ProtectedFolder, this);
        }

        /// <summary>
        /// With FolderPath "C:\Cfg" and "logs\master.xml" the result is "C:\Cfg\logs\master.xml";
        /// rooted paths are kept as given, and GetFullPath then folds segments such as "..".
        /// </summary>
        private string ResolvePath(string filePath)
        {
            return Path.GetFullPath(Path.IsPathRooted(filePath) ? filePath : Path.Combine(ConfigurationFilesGateway.FolderPath, filePath));
        }

        /// <summary>
        /// When the stored master cannot be used, an empty one is built and saved at once, so the
        /// next load finds a valid file; a save failure propagates from here.
        /// </summary>
        public LogMaster GetMaster()
        {
            LogMaster logMaster = LoadMaster();
            if (logMaster != null)
            {
                return logMaster;
            }

            logMaster = CreateMaster();
            SaveMaster(logMaster);
            return logMaster;
        }

        /// <summary>
        /// An empty entry list with an empty checksum is what LogHashing.IsValid accepts, so this
        /// master verifies when it is read back.
        /// </summary>
        private LogMaster CreateMaster()
        {
            return new LogMaster
            {
                Log = Array.Empty<LogMasterLog>(),
                Extension = EntryExtension,
                MasterChecksum = ""
            };
        }

        private LogMaster LoadMaster()
        {
            if (!File.Exists(FilePath))
            {
                return null;
            }

            if (TryReadMaster(out var master))
            {
                return master;
            }

            // The file exists but is unreadable, null or fails its checksum; moving it aside keeps
            // its content and frees the path for the new master.
            BackupMaster();
            return null;
        }

        private bool TryReadMaster(out LogMaster master)
        {
            master = null;
            try
            {
                master = ProtectedFolder.Deserialize<LogMaster>(FilePath, false);
                if (master != null && LogHashing.IsValid(master))
                {
                    return true;
                }
            }
            catch (Exception exception)
            {
                Log.Error("Failed to read log master file at " + FilePath + ".", exception);
            }

            // Reached on every failure path, so a thrown read error logs both the error above and
            // this warning.
            Log.Warn("Master file at " + FilePath + " is corrupted and will be re-created.");
            return false;
        }

        public void SaveMaster(LogMaster master)
        {
            try
            {
                ProtectedFolder.Serialize(FilePath, master);
            }
            catch (Exception exception)
            {
                Log.Error("Failed to save a master file to " + FilePath + ".", exception);
                // Rethrown after logging, unlike read and backup failures, so callers know the
                // master was not stored.
                throw;
            }
        }

        private void BackupMaster()
        {
            var fileName = Path.GetFileNameWithoutExtension(FilePath);
            string extension = Path.GetExtension(FilePath);

            try
            {
                // The backup name is built in the same folder from the master's name with a
                // "_backup" suffix and the same extension. A failed move is only logged, so the
                // bad file may still be at FilePath when the new master is saved.
                string text = Paths.GenerateUnique(LogFolder, fileName + "_backup", extension, true);
                File.Move(FilePath, text);
            }
            catch (Exception exception)
            {
                Log.Error("Failed to backup the log master file at " + FilePath + ".", exception);
            }
        }

        private void EnsureInitialized()
        {
            if (!IsInitialized)
            {
                throw new Exception("The logger is not initialised yet.");
            }
        }
    }
}
