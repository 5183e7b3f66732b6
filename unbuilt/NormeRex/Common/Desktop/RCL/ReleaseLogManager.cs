/*
 * Keeps a local cached copy of a release change log in step with a file or web source, and answers
 * queries about releases newer than the running build. Init records the running build's date and
 * the log location, closes the _getRc gate, and asks CheckCachedLogOutOfDate whether the cache is
 * stale. It then copies the file, starts an asynchronous download, or reuses the cache. Each path
 * ends in DownloadFileCompleted, which deserializes the cache into _changeLog, may raise
 * NewerVersionFound, and reopens the gate that the public getters wait on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using NormeRex.Data.Exception;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;

namespace NormeRex.Common.Desktop.RCL
{
    public static class ReleaseLogManager
    {
        /// <summary>
        /// The URI of the release log sitting on the remote server.
        /// </summary>
        private static string _accessUri;
        /// <summary>
        /// Downloads the release log from the remote server
        /// </summary>
        private static readonly WebClient _web=new WebClient();
        /// <summary>
        /// The path to the local release log, to be compared to the version on the remote
        /// </summary>
        private static readonly string _cachedLogFile;
        private static DateTime _relDate;
        private static ReleaseChangeLog _changeLog;
        /// <summary>
        /// Starts signalled so getters called before Init fall through to the _hasChecked check
        /// instead of blocking; Init resets it and loading sets it again.
        /// </summary>
        private static readonly System.Threading.ManualResetEventSlim _getRc=new System.Threading.ManualResetEventSlim(true);
        private static bool _hasChecked;
        static ReleaseLogManager()
        {
            _cachedLogFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "NormeRex", "NormeRex Desktop", "releaselog.xml");
            // The handler ignores the completion arguments, so after any download the cache file
            // is loaded whatever the outcome.
            _web.DownloadFileCompleted += DownloadFileCompleted;
        }

        /// <summary>
        /// Raised when a newer version of the log is found and needs to be updated
        /// </summary>
        public static event EventHandler<NewerVersionFoundEventArgs> NewerVersionFound;

        /// <summary>
        /// Raises the NewerVersionFound event.
        /// </summary>
        private static void OnNewerVersionFound(string id,DateTime releaseDate)
        {
            NewerVersionFound?.Invoke(null,new NewerVersionFoundEventArgs(id,releaseDate));
        }

        /// <summary>
        /// Gets the process going of potentially downloading the new log
        /// </summary>
        public static async Task Init(DateTime releaseDate, string releaseLogUri)
        {
            Logger.Write.Debug("Initializing RCL manager with release date:"+
                $"{releaseDate:u};uri:{releaseLogUri}");
            _relDate = releaseDate;
            _accessUri = releaseLogUri;
            // Closed before the first await, so a caller that does not await Init still blocks in
            // WaitForWork until the log is loaded.
            _getRc.Reset();
            if (await CheckCachedLogOutOfDate())
            {
                // A URI naming an existing file is copied over the cache and loaded synchronously;
                // anything else is treated as a URL and downloaded.
                if (File.Exists(releaseLogUri))
                {
                    File.Copy(releaseLogUri,_cachedLogFile,true);
                    _hasChecked = true;
                    DownloadFileCompleted(null,null);
                }
                else
                {
                    _web.DownloadFileAsync(new Uri(releaseLogUri), _cachedLogFile);
                }
            }
            else
            {
                _hasChecked = true;
                DownloadFileCompleted();
            }
            _hasChecked = true;
        }

        /// <summary>
        /// Checks the boolean threaded flag if a newer release log is found
        /// </summary>
        private static async Task<bool> CheckCachedLogOutOfDate()
        {
            try
            {
                // For a file source the cache is stale when it is missing or older than the source
                // by UTC last-write time.
                if (File.Exists(_accessUri))
                {
                    return !File.Exists(_cachedLogFile) ||
                        File.GetLastWriteTimeUtc(_cachedLogFile) < File.GetLastWriteTimeUtc(_accessUri);
                }
                // For a URL only a HEAD request is sent, and the server's Last-Modified header is
                // compared with the cache's write time, so nothing is downloaded just to check.
                HttpWebRequest req = (HttpWebRequest) WebRequest.Create(_accessUri);
                req.Method = WebRequestMethods.Http.Head;
                var resp = await req.GetResponseAsync();
                HttpWebResponse t = (HttpWebResponse) resp;
                return !File.Exists(_cachedLogFile) ||
                    File.GetLastWriteTimeUtc(_cachedLogFile) < t.LastModified.ToUniversalTime();
            }
            catch (Exception ex)
            {
                Logger.Write.Warn("Release log file could not be checked. "+
                    "Failed to connect to the storage.", ex);
                // Any failure, such as a bad URI or no connection, reports the cache as current,
                // so Init falls back to whatever cache file already exists.
                return false;
            }
        }

        private static void DownloadFileCompleted(object o=null,System.ComponentModel.AsyncCompletedEventArgs args=null)
        {
            LoadReleaseInfoFile();
            // Set even if LoadReleaseInfoFile failed, so waiting getters are released and see the
            // previous _changeLog, which is null if nothing has loaded yet.
            _getRc.Set();
        }
        /// <summary>
        /// Gets the possibly updated log file
        /// </summary>
        private static void LoadReleaseInfoFile()
        {
            try
            {
                _changeLog = NormeRexObjectSerializer.DeserializeFile<ReleaseChangeLog>(_cachedLogFile);
                _getRc.Set();
                // Only the first entry is checked, so the event relies on the log listing the
                // newest release first.
                var latestVersion = _changeLog.Version.FirstOrDefault();
                if (latestVersion != null)
                {
                    if (latestVersion.ReleaseDate > _relDate)
                    {
                        OnNewerVersionFound(latestVersion.Id, latestVersion.ReleaseDate);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write.Warn($"Failed to read a release log file located at {_cachedLogFile}.",ex);
            }
        }

        /// <summary>
        /// Used to compare remote version to local version.
        /// </summary>
        /// <returns>True if the local release log find is unchanged or not found</returns>
        public static bool IsCurrentVersionLatest()
        {
            WaitForWork();
            // A missing log or version list yields true. Example: with a running date of 1 March
            // and entries dated 1 February and 1 April, Any is true, so the method returns false.
            return !(_changeLog?.Version?.Any(s => s.ReleaseDate > _relDate)) ?? true;
        }

        /// <summary>
        /// Gets all version after the considered release date for the CHANGE LOG
        /// </summary>
        public static IEnumerable<ReleaseChangeLogVersion> GetChangesSinceCurrentVersion()
        {
            WaitForWork();
            return _changeLog?.Version?.Where(s => s.ReleaseDate > _relDate) ?? Enumerable.Empty<ReleaseChangeLogVersion>();
        }

        /// <summary>
        /// Gets the latest version from the newest version dates
        /// </summary>
        public static ReleaseChangeLogVersion GetLatestVersion()
        {
            WaitForWork();
            List<ReleaseChangeLogVersion> changelogs = GetChangesSinceCurrentVersion()
                .ToList();
            if (!changelogs.Any())
                return null;
            // Unlike LoadReleaseInfoFile, this sorts by date instead of trusting the log's order,
            // and it returns null when nothing is newer.
            return
                changelogs.OrderByDescending(s => s.ReleaseDate)
                    .First();
        }

        /// <summary>
        /// Gets the application name for NormeRex
        /// </summary>
        public static string GetProductName()
        {
            WaitForWork();
            return _changeLog.ProductName;
        }

        private static void WaitForWork()
        {
            _getRc.Wait();
            if (!_hasChecked)
            {
                throw new InvalidOperationException("Cannot use ReleaseLogManager class before initialization.");
            }
        }

        /// <summary>
        /// Gets the download home link for the version
        /// </summary>
        public static string GetHomeLink()
        {
            WaitForWork();
            return _changeLog.DownloadHome;
        }
    }
}
