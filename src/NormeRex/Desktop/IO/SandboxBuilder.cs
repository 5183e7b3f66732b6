/*
 * Builds sandboxes at a new randomly named path under the user's temp directory, handing the
 * builder's file storage and log to each one.
 */
using NormeRex.PlugIns.IO;
using System;
using System.IO;

namespace NormeRex.Desktop.IO
{
	[Serializable]
	public class SandboxBuilder : ISandboxBuilder
	{
		const string SANDBOX_TEMP_ROOT = "NormeRexDesktop";

		public SandboxBuilder(IFileStorage fileStorage, PlugIns.Logging.ILog log)
		{
			FileStorage = fileStorage ?? throw new ArgumentNullException("fileStorage");
			Log = log ?? throw new ArgumentNullException("log");
		}

		IFileStorage FileStorage { get; }
		PlugIns.Logging.ILog Log { get; }

		public ISandbox Build(string customRoot = null)
		{
			// A null root falls back to the fixed folder name, so sandboxes land in one shared
			// temp subfolder.
			string sandboxRoot = customRoot ?? SANDBOX_TEMP_ROOT;
			string path = BuildSandboxPath(sandboxRoot);
			return new Sandbox(FileStorage, Log, path);
		}

		/// <summary>
		/// Path.GetRandomFileName draws a fresh name on every call, so each build gets its own leaf
		/// path.
		/// </summary>
		string BuildSandboxPath(string sandboxTempRoot)
		{
			// BuildPath: C:\Users\<UserName>\AppData\Local\Temp\NormeRexDesktop\<Random>
			return Path.Combine(Path.GetTempPath(), sandboxTempRoot, Path.GetRandomFileName());
		}
	}
}
