using NormeRex.Common;
using System;
using System.IO;

namespace NormeRex.ImportMethods
{
	/// <summary>
	/// Extension methods that wrap the file operations used by import methods.
	/// </summary>
	public static class ImpersonationExtensions
	{
		/// <summary>
		/// If there are users connected to a remote app instance,
		/// this method copies a file to the app instance temp folder, while impersonating the connected user.
		/// Received file can be "protected" in the case of a locked project.
		/// If there are no connected users, the file is copied to the local temp folder.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="originalFilePath"></param>
		/// <param name="ext"></param>
		/// <returns></returns>
		public static string ProtectedCopyToTemp(this ImportContext context,
			string originalFilePath, string ext = null)
		{
			// Without an impersonation service the file is copied locally under the current
			// identity; the extension defaults to that of the source file.
			var service = context?.ImpersonationService;
			if(service == null)
			{
				var tmpFile = FilePathHelper.GenerateTemporaryFilePath(ext ?? Path.GetExtension(originalFilePath), string.Empty);
				// Copy fails if the source is missing; the temporary path is freshly generated, so
				// it does not collide with an existing file.
				File.Copy(originalFilePath, tmpFile);
				return tmpFile;
			}

			return service.ProtectedFileCopyToTemp(originalFilePath);
		}

		/// <summary>
		/// If there are users connected to a remote app instance,
		/// this method impersonates the connected user and checks file existence.
		/// </summary>
		/// <param name="context">Import context.</param>
		/// <param name="path">File path.</param>
		/// <returns></returns>
		public static bool ProtectedFileExists(this ImportContext context, string path)
		{
			var service = context?.ImpersonationService;
			if(service == null)
			{
				return File.Exists(path);
			}
			// File existence is checked under the impersonated identity, because the current
			// process may lack access to the path.
			return service.ImpersonateAssayDataFunction<bool>(File.Exists, path);
		}

		/// <summary>
		/// Deletes the specified import file from the temp folder.
		/// </summary>
		/// <param name="context">Import context.</param>
		/// <param name="filePath">Import file path.</param>
		public static void DeleteTempFile(this ImportContext context, string filePath)
		{
			// Deletion is best effort: any failure is swallowed, so a locked file is simply left
			// behind.
			try
			{
				if (File.Exists(filePath))
					File.Delete(filePath);
			}
			catch (Exception)
			{
				// Probably unable to delete a file that is currently used by another process.
				// The file will left in the temp folder.
			}
		}
	}
}
