/*
 * Holds four folder and file paths fixed at construction, and lists the script files in the local
 * or global scripts folder on request. Each read of a list property rescans the disk through
 * GetAllScriptsFilesFrom, so it reflects files added or removed since the last read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using NormeRex.PlugIns.Interfaces;

namespace NormeRex.Scripting.Events
{
	public class ScriptFolderData : IScriptFolderData
	{
		private readonly string _localScriptsFolder;

		private readonly string _globalScriptsFolder;

		private readonly string _localAssembliesFolder;

		private readonly string _logsFile;

		public ScriptFolderData(string localScriptsFolder, string globalScriptsFolder, string localAssembliesFolder, 
			string logsFile)
		{
			_localScriptsFolder = localScriptsFolder;
			_globalScriptsFolder = globalScriptsFolder;
			_localAssembliesFolder = localAssembliesFolder;
			_logsFile = logsFile;
		}

		/// <summary>
		/// Returns a list of all available scripts in local scripts folder.
		/// </summary>
		public string[] ScriptFilePaths
		{
			get
			{
				return GetAllScriptsFilesFrom(LocalEventScriptsFolder).ToArray();
			}
		}

		/// <summary>
		/// Returns a list of all available scripts in global scripts folder.
		/// </summary>
		public string[] GlobalScriptFilePaths
		{
			get
			{
				return GetAllScriptsFilesFrom(GlobalEventScriptsFolder).ToArray();
			}
		}

		public string LocalEventScriptsFolder => _localScriptsFolder;

		public string LocalAssembliesFolder => _localAssembliesFolder;

		public string GlobalEventScriptsFolder => _globalScriptsFolder;

		public string ScriptLogsFile => _logsFile;

		public event EventHandler PathsUpdated;

		private IEnumerable<string> GetAllScriptsFilesFrom(string path)
		{
			// A null, empty or missing folder yields an empty list, where Directory.EnumerateFiles
			// would throw instead.
			if (string.IsNullOrEmpty(path) || (!Directory.Exists(path)))
			{
				return Enumerable.Empty<string>();
			}
			// Only files directly in the folder whose names end in .script.xml are returned;
			// subfolders are not searched.
			return Directory.EnumerateFiles(path, "*.script.xml");
		}
	}
}
