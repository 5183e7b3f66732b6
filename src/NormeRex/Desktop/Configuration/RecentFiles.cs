/*
 * Keeps a list of recently used files, tagged by type, in an XML file on disk, and tells listeners
 * when that file changes. Get, Add, Delete and Clear each read the whole list from disk, work on
 * it in memory, and (apart from Get) write it back, so no list is cached between calls. The
 * storage path is fixed once in the constructor, depending on whether the current account is
 * authenticated. A file watcher on that path's directory raises RecentItemsChanged on outside
 * changes, and Dispose detaches and releases it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.Configuration
{
    public class RecentFiles : IRecentItems, IDisposable
    {
        /// <summary>Name of the file list on disk.</summary>
        private const string FileName = "MostRecentlyUsedFiles";
        /// <summary>
        /// Full path of the XML list. It is computed once at construction, so a later change of the
        /// current account does not move it.
        /// </summary>
        private readonly string storage;

        private readonly IEnvironment environment;
        private readonly INormeRexDesktopLocations locations;
        private readonly ILog log;

        /// <summary>
        /// When true, Add, Delete and Clear return without touching the disk, while Get still reads
        /// normally.
        /// </summary>
        private bool isReadOnly;

        /// <summary>Event fired when the list of recently used items has
        /// changed.</summary>
        public event RecentItemsChangedDelegate RecentItemsChanged;

        /// <summary>
        /// Watches every *.xml file in the storage directory, not only the list file, so changes to
        /// other XML files there also raise RecentItemsChanged.
        /// </summary>
        private readonly FileSystemWatcher watcher = new FileSystemWatcher();

        /// <summary>Initializes a new instance of the
        /// <see cref="RecentFiles"/> class.</summary>
        public RecentFiles(IEnvironment environment, INormeRexDesktopLocations locations, ILog log)
        {
            if (null == environment)
            {
                throw new ArgumentNullException("environment");
            }

            this.environment = environment;
            this.locations = locations ?? throw new ArgumentNullException("locations");
            this.log = log ?? throw new ArgumentNullException("log");

            // The storage path must be set before the watcher is configured, because the watcher
            // takes its directory from it.
            storage = DetermineStorageLocation();
            ConfigureDetectionOfExternalChanges();
        }

        private IEnvironment Environment => environment;
        private IAccount account => Environment.CurrentAccount;

        private INormeRexDesktopLocations Locations => locations;
        private ILog Log => log;


        /// <summary>Gets or sets a value indicating whether this instance is read-only.</summary>
        /// <value>Is <b>true</b> if the collection is read-only, otherwise <b>false</b>.</value>
        public bool IsReadOnly
        {
            get => isReadOnly;

            set => isReadOnly = value;
        }

        private void FireRecentItemsChanged()
        {
            // Copying the delegate to a local keeps a listener that unsubscribes between the null
            // check and the call from causing a null invocation.
            RecentItemsChangedDelegate handler = RecentItemsChanged;
            if (handler == null)
            {
                return;
            }

            handler();
        }

        private void ConfigureDetectionOfExternalChanges()
        {
            string directory = Path.GetDirectoryName(storage);
            // The directory is created first because FileSystemWatcher rejects a Path that does
            // not exist.
            if (!Directory.Exists(directory))
            {
                // NB. Automatically create directory if it doesn't exist.
                DirectoryInfo info = Directory.CreateDirectory(directory);
            }

            watcher.Path = directory;
            watcher.Filter = "*.xml";
            watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Size |
                                   NotifyFilters.LastWrite;

            // Only Changed and Deleted are handled. Created and Renamed events raise nothing.
            watcher.Changed += Watcher_Changed;
            watcher.Deleted += Watcher_Changed;

            // FileSystemWatcher raises its events on a thread-pool thread, so RecentItemsChanged
            // handlers run off the caller's thread.
            watcher.EnableRaisingEvents = true;
        }

        private string DetermineStorageLocation()
        {
            if (!account.IsAuthenticated)
            {
                return DetermineStorageLocationForNotLoggedInUsers();
            }

            return DetermineStorageLocationForLoggedInUsers();
        }

        private string DetermineStorageLocationForNotLoggedInUsers()
        {
            return Path.Combine(Locations.LocalAppData, $"{FileName}.xml");
        }

        private string DetermineStorageLocationForLoggedInUsers()
        {
            // Authenticated users share one subfolder of common app data, with one file per
            // account named from the escaped account name plus "_mru.xml".
            return Path.Combine(Locations.CommonAppData, FileName, $"{Paths.Escape(account.Name)}_mru.xml");
        }

        private List<RecentlyUsedFile> ReadFilesFromDisk()
        {
            MostRecentlyUsedFiles files = DeserializeFiles();

            // A null result or a null array becomes an empty list. A new List is returned so
            // callers can insert and remove freely.
            return new List<RecentlyUsedFile>(files?.RecentlyUsedFile ?? Array.Empty<RecentlyUsedFile>());
        }

        private void WriteFiles(IEnumerable<RecentlyUsedFile> files)
        {
            var fileNames = new MostRecentlyUsedFiles
            {
                RecentlyUsedFile = files.ToArray()
            };

            SerializeFiles(fileNames);
        }

        private MostRecentlyUsedFiles DeserializeFiles()
        {
            return ModelSerializer.DeserializeFile<MostRecentlyUsedFiles>(storage);
        }

        private void SerializeFiles(MostRecentlyUsedFiles files)
        {
            bool _ = ModelSerializer.SerializeToFile(files, storage);
        }

        private FileType ConvertItemTypeToFileType(ItemType type)
        {
            switch (type)
            {
                case ItemType.Assembly:
                    return FileType.project;

                case ItemType.Protocol:
                    return FileType.protocol;

                case ItemType.Results:
                    return FileType.data;

                default:
                    // An unmapped ItemType throws here. Get catches and logs this, while Add,
                    // Delete and Clear let it propagate.
                    throw new ArgumentOutOfRangeException("type", type, Strings.UnknownItemTypeId);
            }
        }

        private IEnumerable<RecentlyUsedFile> FilterFilesByType(IEnumerable<RecentlyUsedFile> files, FileType type)
        {
            return from file in files
                where file.Type == type
                select file;
        }

        private void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            FireRecentItemsChanged();
        }

        /// <summary>Gets an array of the path names of the recently used files of the given type,
        /// sorted from most to least recently accessed file.</summary>
        public string[] Get(ItemType type)
        {
            try
            {
                // The order on disk is kept, and it runs newest first because Add inserts at index
                // 0.
                IEnumerable<RecentlyUsedFile> items = FilterFilesByType(ReadFilesFromDisk(), ConvertItemTypeToFileType(type));

                return items
                    .Select(item => item.Path)
                    .ToArray();
            }
            catch (Exception e)
            {
                // Any exception while reading or filtering is logged and turned into an empty
                // array, so callers never see the failure.
                Log.Error($"Problem occurred while reading MRU list located in {storage}.", e);
                return Array.Empty<string>();
            }
        }

        /// <summary>Indicate that the path name for the given file has been accessed recently.</summary>
        public void Add(string value, ItemType type)
        {
            if (IsReadOnly)
            {
                return;
            }

            List<RecentlyUsedFile> files = ReadFilesFromDisk();

            // Removing an existing entry with the same path and type moves it to the front instead
            // of duplicating it. For example, [A, B] becomes [B, A] after Add(B). The list has no
            // size limit.
            bool _ = TryToDelete(files, value, ConvertItemTypeToFileType(type));
            files.Insert(0, new RecentlyUsedFile
            {
                Path = value,
                Type = ConvertItemTypeToFileType(type)
            });

            WriteFiles(files);
        }

        public void Delete(string value, ItemType type)
        {
            if (IsReadOnly)
            {
                return;
            }

            List<RecentlyUsedFile> files = ReadFilesFromDisk();

            // Only the first matching entry is removed. If no entry matches, the file on disk is
            // left untouched.
            bool success = TryToDelete(files, value, ConvertItemTypeToFileType(type));

            // NB. Only updates the file on disk if necessary.
            if (success)
            {
                WriteFiles(files);
            }
        }

        private bool TryToDelete(List<RecentlyUsedFile> files, string value, FileType type)
        {
            RecentlyUsedFile fileToDelete = FindFile(files, value, type);
            if (null == fileToDelete)
            {
                return false;
            }

            bool removed = files.Remove(fileToDelete);
            return true;
        }

        private RecentlyUsedFile FindFile(List<RecentlyUsedFile> files, string value, FileType type)
        {
            // string.Equals with two strings compares ordinally and case-sensitively, so paths
            // differing only in letter case count as different entries.
            return files.FirstOrDefault(file => string.Equals(file.Path, value) && file.Type == type);
        }

        /// <summary>Remove all references of the given type from the MRU list.</summary>
        public void Clear(ItemType type)
        {
            if (IsReadOnly)
            {
                return;
            }

            List<RecentlyUsedFile> files = ReadFilesFromDisk();

            FileType fileType = ConvertItemTypeToFileType(type);
            // Every entry of the type is removed, and the list is written back even when nothing
            // matched.
            int _ = files.RemoveAll(removedFile => removedFile.Type == fileType);

            WriteFiles(files);
        }

        /// <summary>Clean up resources held by the object.</summary>
        public void Dispose()
        {
            // Handlers are detached before disposal so the watcher no longer holds a reference to
            // this instance.
            watcher.Changed -= Watcher_Changed;
            watcher.Deleted -= Watcher_Changed;

            watcher?.Dispose();
        }
    }
}
