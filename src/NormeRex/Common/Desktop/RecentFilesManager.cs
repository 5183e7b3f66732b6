using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;

namespace NormeRex.Common.Desktop
{
	/// <summary>
	/// Static facade over a single instance; Initialize must run before any member that reads
	/// Manager, or those members throw InvalidOperationException.
	/// </summary>
	public class RecentFilesManager : IDisposable
	{
		private readonly string _settingsFilePath;
		private const int FILES_CACHE_SIZE = 20;
		private const int DEFAULT_RECENT_FILES_TO_SHOW = 10;
		private const string RECENT_FILES_XML_FOLDER = "MostRecentlyUsedFiles";
		private static RecentFilesManager _manager;
		private readonly string _recentFilesFile;
		private readonly FileSystemWatcher _watcher;
		private static bool _ignoreFiles;

		public static EventHandler RecentFilesUpdated;

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="RecentFilesManager"/> class.
		/// </summary>
		/// <param name="loggedInUserName">Name of the logged in user.</param>
		private RecentFilesManager(string loggedInUserName)
		{
			string directory;
			string fileName;

			// Without a user name the list lives in the per-user local data folder; with one, in
			// the shared machine-wide folder, keyed by the sanitized name.
			if (string.IsNullOrEmpty(loggedInUserName))
			{
				directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ApplicationInformation.CompanyName, ApplicationInformation.ProductName);
				fileName = "MostRecentlyUsedFiles.xml";
			}
			else
			{
				var invalidChars = Path.GetInvalidFileNameChars();
				for (int i = 0; i < invalidChars.Length; i++)
				{
					var invalidChar = invalidChars[i];
					// Replacing every invalid file-name character keeps a user name such as
					// "dom\\ann" from producing a bad path; it becomes "dom_ann_mru.xml".
					loggedInUserName = loggedInUserName.Replace(invalidChar, '_');
				}
				fileName = string.Concat(loggedInUserName, "_mru.xml");
				directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ApplicationInformation.CompanyName, ApplicationInformation.ProductName, RECENT_FILES_XML_FOLDER);
			}

			_recentFilesFile = Path.Combine(directory, fileName);

			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}

			_settingsFilePath = Path.Combine(directory, "MRUSettings.xml");

			// The watcher covers every .xml in the folder, so settings writes and other users'
			// lists raise RecentFilesUpdated too.
			_watcher = new FileSystemWatcher
			{
				Path = directory,
				Filter = "*.xml",
				NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Size | NotifyFilters.LastWrite
			};
			// Only Changed and Deleted are hooked; a list file created for the first time raises
			// no update.
			_watcher.Changed += WatcherChanged;
			_watcher.Deleted += WatcherChanged;

			_watcher.EnableRaisingEvents = true;
		}

		#endregion

		#region Properties

		private static RecentFilesManager Manager
		{
			get
			{
				if (_manager == null)
				{
					throw new InvalidOperationException("The RecentFilesManager is not yet initialized.");
				}

				return _manager;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to ignore new files.
		/// </summary>
		/// <value><c>true</c> if should ignore files; otherwise, <c>false</c>.</value>
		public static bool IgnoreFiles
		{
			get { return _ignoreFiles; }
			set { _ignoreFiles = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Raises the RecentFilesManager.RecentFilesUpdated event.
		/// </summary>
		private void OnRecentFilesUpdated()
		{
			EventHandler handler = RecentFilesUpdated;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Calling this again replaces the instance without disposing the earlier watcher.
		/// </summary>
		public static void Initialize(string loggedInUserName = null)
		{
			_manager = new RecentFilesManager(loggedInUserName);
		}

		/// <summary>
		/// Loads the list of recent files.
		/// </summary>
		/// <param name="types">The types of files to filter the result by.</param>
		/// <returns></returns>
		public static List<RecentlyUsedFile> LoadRecentFiles(params FileType[] types)
		{
			var filesToReturn = new List<RecentlyUsedFile>();

			try
			{
				// Any read or parse failure is logged and gives an empty list, so a corrupt file
				// behaves as no history.
				var mru = NormeRexObjectSerializer.DeserializeFile<MostRecentlyUsedFiles>(Manager._recentFilesFile);
				if (mru != null && mru.RecentlyUsedFile != null)
				{
					// Filter if applicable
					filesToReturn.AddRange(mru.RecentlyUsedFile.Where(r => types == null || types.Length < 1 || types.Any(t => t == r.Type)).ToArray());
				}
			}
			catch (Exception ex)
			{
				Logger.Write.Error("Problem occurred while reading MRU list located in " + Manager._recentFilesFile + ".", ex);
			}

			return filesToReturn;
		}

		/// <summary>
		/// Inserts a file into the Recent Files list, bumping the oldest file from the list if neccessary
		/// </summary>
		/// <param name="filePath">Path to the file we are adding to the list of recently used files.</param>
		/// <param name="type">The type of file being added to the list.</param>
		public static void InsertFile(string filePath, FileType? type = null)
		{
			// Checked before anything else, so nothing is read or written while files are ignored.
			if (IgnoreFiles) return;

			List<RecentlyUsedFile> currentList = LoadRecentFiles();

			// if we don't have a specific file type we derive it from the file extension
			if (!type.HasValue)
			{
				// Files with any other extension and no explicit type are silently not recorded.
				var ext = Path.GetExtension(filePath)?.ToLower() ?? String.Empty;
				if (ext == ".assay-protocol")
					type = FileType.Protocol;
				else if (ext == ".assay-results")
					type = FileType.Result;
				else
					return;
			}

			var recent = new RecentlyUsedFile
			{
				Path = filePath,
				Type = type.Value
			};

			// remove the file from existing mru list
			var removed = currentList.RemoveAll(c => c.Path == filePath);

			// if the new file is a protocol or a result file, we bump any cached file if we are at the limit
			if ((type == FileType.Protocol || type == FileType.Result) && currentList.Count(f => f.Type == type) >= FILES_CACHE_SIZE)
			{
				currentList.RemoveAt(currentList.FindIndex(f => f.Type == type));
			}

			// add the latest file to the mru list
			currentList.Add(recent);

			// write the file to the disk
			var success = NormeRexObjectSerializer.SerializeToFile(new MostRecentlyUsedFiles { RecentlyUsedFile = currentList.ToArray() }, Manager._recentFilesFile);
		}

		/// <summary>
		/// Deletes a file from the Recent Files list
		/// </summary>
		/// <param name="filePath">The path to the file that needs discarded.</param>
		public static void DeleteFile(string filePath)
		{
			var currentList = LoadRecentFiles();
			// Path comparison here is exact and case-sensitive, as in InsertFile.
			var toDelete = currentList.FirstOrDefault(f => f.Path.Equals(filePath));
			if (toDelete != null)
			{
				var removed = currentList.Remove(toDelete);
				var success = NormeRexObjectSerializer.SerializeToFile(new MostRecentlyUsedFiles { RecentlyUsedFile = currentList.ToArray() }, Manager._recentFilesFile);
			}
		}

		/// <summary>
		/// Updates the settings in our xml file.
		/// </summary>
		public static void UpdateSettings(int count)
		{
			var success = NormeRexObjectSerializer.SerializeToFile(new MRUSettings { NumMRUs = count }, Manager._settingsFilePath);
		}

		public static void DeleteRecentFiles(params FileType[] types)
		{
			if (types != null && types.Length > 0)
			{
				var currentList = LoadRecentFiles();
				// An empty list leaves the file untouched rather than rewriting it.
				if (currentList.Count < 1) return;
				types.ForEach(t => currentList.RemoveAll(f => f.Type == t));
				// write the file to the disk
				var success = NormeRexObjectSerializer.SerializeToFile(new MostRecentlyUsedFiles { RecentlyUsedFile = currentList.ToArray() }, Manager._recentFilesFile);
			}
			else
			{
				// No types means clear everything by deleting the file outright; failures are only
				// logged.
				try
				{
					if (File.Exists(Manager._recentFilesFile))
					{
						File.Delete(Manager._recentFilesFile);
					}
				}
				catch (Exception ex)
				{
					Logger.Write.Error("Failed to delete list of recently used files: " + Manager._recentFilesFile + " ", ex);
				}
			}
		}

		/// <summary>
		/// Gets the number of recent files on the client machine that are allowed to be shown in the list of recent files.
		/// </summary>
		/// <returns></returns>
		public static int GetNumberRecentFiles()
		{
			MRUSettings localSettings = null;

			try
			{
				localSettings = NormeRexObjectSerializer.DeserializeFile<MRUSettings>(Manager._settingsFilePath);
			}
			catch (InvalidOperationException)
			{
				UpdateSettings(DEFAULT_RECENT_FILES_TO_SHOW);
			}


			// A missing or null result also falls back to 10.
			return localSettings?.NumMRUs ?? DEFAULT_RECENT_FILES_TO_SHOW;
		}

		#endregion

		#region Event Handler

		/// <summary>
		/// When a watched mru file changes or is deleted,
		/// notifies the listeners that the recent files were updated
		/// </summary>
		private void WatcherChanged(object sender, FileSystemEventArgs e)
		{
			OnRecentFilesUpdated();
		}

		#endregion

		#region Implementation of IDisposable
		#pragma warning disable CA1063 // Implement IDisposable Correctly
		public void Dispose()
		{
			_watcher?.Dispose();
		}
		#pragma warning restore CA1063 // Implement IDisposable Correctly
		#endregion
	}
}
