using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;

namespace NormeRex.Common.Desktop.ApplicationHelpers
{
    /// <summary>
    /// Assumptions:
    /// - no tokenization of file name, so likewise no tokenization of file paths - means the character '"' will break things
    /// - the same file be stored in different formats and not be considered to be the same file (caller beware)
    /// - there is always currently no upper limit to how many files we show in list of recently used files
    /// </summary>
    public static class RecentFilesManager
    {
        private static readonly string _settingsFilePath;
        private const int _maxNumberMRUsCouldTrack = 20; // total number of the most recently used files we could track (used internally here)
        private const int _defaultNumberOfRecentFilesPerType = 10; // the default total number of the most recently used files we could track of each type of file (ie if similar in nature)
        //not currently user configurable - if the below is false, it'd could be true when clearing in order to not track a file
        private static readonly string _filePath;
        private static bool _ignoreFiles;

        static RecentFilesManager()
        {
            // The folder is under LocalApplicationData, so each Windows user on the machine keeps
            // a separate list.
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), string.Concat(ApplicationInformation.CompanyName,"\\",ApplicationInformation.ProductName));//this is 'Local Application' Data file, so each PC user has own copy
            if (!Directory.Exists(folder))
            {
                var directoryCreated = Directory.CreateDirectory(folder);
            }
            _settingsFilePath = Path.Combine(folder, "MRUSettings.xml");
            _filePath = Path.Combine(folder, "MostRecentlyUsedFiles.xml");
        }

        public static bool IgnoreFiles
        {
            get { return _ignoreFiles; }
            set { _ignoreFiles = value; }
        }

        public static List<RecentlyUsedFile> LoadRecentFiles()
        {
            var recentFiles = new List<RecentlyUsedFile>();
            try
            {
                var mruList = NormeRexObjectSerializer.DeserializeFile<MostRecentlyUsedFiles>(_filePath);
                if (mruList?.RecentlyUsedFile != null)
                {
                    recentFiles = new List<RecentlyUsedFile>(mruList.RecentlyUsedFile.ToList()); //make copy, not just reference
                }
            }
            catch (InvalidOperationException ex)//we encountered a serialization problem
            {
                // A list that cannot be read is deleted and the caller gets an empty list, so the
                // next insert starts a fresh file.
                DeleteRecentFiles();//we need to delete corrupted file
            }

            return recentFiles;
        }

        public static void InsertFile(string filePath)
        {
            // While ignoring is on, inserts are dropped but deletes still apply.
            if (IgnoreFiles) return;
            var recentFiles = LoadRecentFiles();

            // Any extension other than ".assay-protocol", including none, is treated as an assay
            // document.
            var fileType = ((Path.GetExtension(filePath) != null && Path.GetExtension(filePath).Equals(".assay-protocol")) ? FileType.AssayProtocol : FileType.AssayDocument);
            var mruToInsert = new RecentlyUsedFile { Path = filePath, Type = fileType };
            // A reopened file is removed and appended again, so it moves to the newest end instead
            // of appearing twice. The path comparison is exact and case-sensitive.
            recentFiles.RemoveAll(c => c.Path == filePath); //clear if file already exists
            // The cap counts only entries of the new file's type, so protocols never push out
            // documents. FindIndex returns the first match of that type, which is the oldest
            // because new entries are always appended at the end. With 20 documents stored,
            // inserting a 21st removes the earliest document first.
            if (recentFiles.Count(f => f.Type == fileType) >= _maxNumberMRUsCouldTrack) recentFiles.RemoveAt(recentFiles.FindIndex(f => f.Type == fileType)); //if too many, remove oldest one
            recentFiles.Add(mruToInsert);
            var success = NormeRexObjectSerializer.SerializeToFile(new MostRecentlyUsedFiles { RecentlyUsedFile = recentFiles.ToArray() }, _filePath);
        }

        public static void DeleteFile(string filePath)
        {
            var recentFiles = LoadRecentFiles();
            // Only the first match is removed. InsertFile keeps paths unique, so there should be
            // at most one.
            var mru = recentFiles.FirstOrDefault(f => f.Path.Equals((filePath)));
            if (mru != null)
            {
                var i = recentFiles.Remove(mru);
                var success = NormeRexObjectSerializer.SerializeToFile(new MostRecentlyUsedFiles { RecentlyUsedFile = recentFiles.ToArray() }, _filePath);
            }
        }

        public static void UpdateSettings(int count)
        {
            var success = NormeRexObjectSerializer.SerializeToFile(new MRUSettings { NumMRUs = count }, _settingsFilePath);
        }

        public static void DeleteRecentFiles()
        {
            try
            {
                if (File.Exists(_filePath)) 
                { 
                    File.Delete(_filePath); 
                }
            }
            catch (Exception ex)
            {
                //failing to delete file should be good enough,
                //no one will know that file still exists, since everything else was deleted
                Logger.Write.Error(string.Format("Failed to delete list of recently used files: {0} ",_filePath), ex);
            }
        }

        public static int GetNumberRecentFiles()
        {
            MRUSettings settings = null;
            try
            {
                settings = NormeRexObjectSerializer.DeserializeFile<MRUSettings>(_settingsFilePath);
            }
            catch (InvalidOperationException)
            {
                // Unreadable settings are overwritten with the default, and the default is
                // returned because settings stays null.
                UpdateSettings(_defaultNumberOfRecentFilesPerType);
            }

            // A missing file or an empty result also falls back to the default of 10.
            return settings?.NumMRUs ?? _defaultNumberOfRecentFilesPerType;
        }
    }
}
