using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using MIMPORTSLib;

namespace NormeRex.ImportMethods.MIS
{
	/// <summary>
	/// Walks the legacy instrument software's import scripts for one data file. Each script yielded is loaded, with the
	/// file, into ImportScripting and has found the file compatible, so the caller runs its import at once. The scripts
	/// are the software's scripts folder's, or the collection set in their place.
	/// </summary>
	internal class MantaImportScriptsEnumerator : IDisposable
	{
		private const string ScriptsPattern = "*.mis";

		private string[] _scriptCollectionOverride;

		public MantaImportScriptsEnumerator()
		{
			ImportScripting = new ImportScript();
		}

		public IImportScript ImportScripting { get; private set; }

		public void SetScriptCollectionOverride(string[] scriptFilePaths)
		{
			_scriptCollectionOverride = scriptFilePaths;
		}

		public IEnumerable<string> Enumerate(string fileToImport)
		{
			if (ImportScripting.LoadDataFileToImport(fileToImport) == false)
			{
				yield break;
			}

			foreach (var scriptFilePath in ScriptFilePaths())
			{
				if (ImportScripting.Load(scriptFilePath) && ImportScripting.CheckIsCompatible())
				{
					yield return scriptFilePath;
				}
			}
		}

		public bool LoadFileAndScript(string fileToImport, string scriptFilePath)
		{
			return ImportScripting.LoadDataFileToImport(fileToImport) && ImportScripting.Load(scriptFilePath);
		}

		private string[] ScriptFilePaths()
		{
			return _scriptCollectionOverride ?? Directory.GetFiles(new MADMINLib.MantaPaths().IScriptsDir, ScriptsPattern);
		}

		public void Dispose()
		{
			if (ImportScripting != null && Marshal.IsComObject(ImportScripting))
			{
				Marshal.ReleaseComObject(ImportScripting);
			}

			ImportScripting = null;
		}
	}
}
