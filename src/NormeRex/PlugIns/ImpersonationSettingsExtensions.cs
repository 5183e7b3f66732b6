/*
 * Checks whether a folder exists and whether it can be read and written. It runs as the current
 * identity, or inside an impersonation of the settings' account when UseImpersonation is set. The
 * check lists one file, then creates and deletes a temporary file, and maps each outcome to an
 * ImpersonationResult.
 */
namespace NormeRex.PlugIns
{
	using System;
	using System.Linq;
	using System.IO;
	using Impersonation;


	public static class ImpersonationSettingsExtensions
	{
		/// <summary>
		/// Checks whether the settings' account (or the current user, without impersonation) can reach the folder,
		/// read and write there.
		/// </summary>
		public static ImpersonationResult ValidateFolderAccess(this IImpersonation impersonation, ImpersonationSettings settings, string folderPath)
		{
			return ImpersonateOrDefault(impersonation, settings, folderPath);
		}

		private static ImpersonationResult ImpersonateOrDefault(IImpersonation impersonation, ImpersonationSettings settings, string folderPath)
		{
			return settings.UseImpersonation ? impersonation.Impersonate(settings, TestFolder, folderPath) : TestFolder(folderPath);

			static ImpersonationResult TestFolder(string folderPath)
			{
				if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath)) return ImpersonationResult.InvalidPath;

				// FirstOrDefault makes the enumeration actually run. An empty folder still counts
				// as readable because no exception is thrown.
				bool canRead = Test(() => Directory.EnumerateFiles(folderPath).FirstOrDefault());
				bool canWrite = Test(() =>
				{
					string path = Path.Combine(folderPath, $"{Guid.NewGuid()}.tmp");
					// The stream is disposed before the delete, so the file is no longer held open
					// when it is removed.
					File.Create(path).Dispose();
					File.Delete(path);
				});

				return ImpersonationResult.Valid(canRead, canWrite);

				static bool Test(Action action)
				{
					try
					{
						action();
						return true;
					}
					catch (Exception) { return false; }
				}
			}
		}
	}
}
