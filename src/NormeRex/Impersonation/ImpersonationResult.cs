/*
 * Describes the outcome of checking an account's access to a folder, as flags plus an optional
 * error message. Preset results cover bad credentials and a missing folder. Valid fills in read
 * and write access, and Exception wraps a caught error. ToString turns any of them into one status
 * line.
 */
namespace NormeRex.Impersonation
{
	using System;


	public class ImpersonationResult
	{
		/// <summary>
		/// Every flag is false here, so IsValid is false and ToString reports the credentials as
		/// not valid.
		/// </summary>
		private static readonly ImpersonationResult InvalidCredentialsResult = new ImpersonationResult();

		private static readonly ImpersonationResult InvalidPathResult = new ImpersonationResult { IsCredentialsValid = true };

		public static ImpersonationResult InvalidCredentials => InvalidCredentialsResult;

		public static ImpersonationResult InvalidPath => InvalidPathResult;

		public static ImpersonationResult Valid(bool canRead, bool canWrite)
		{
			ImpersonationResult result = new ImpersonationResult();

			result.IsCredentialsValid = true;
			result.IsFolderPathValid = true;
			result.CanRead = canRead;
			result.CanWrite = canWrite;

			return result;
		}

		public static ImpersonationResult Exception(Exception exception)
		{
			ImpersonationResult result = new ImpersonationResult();

			result.IsCustomError = true;
			result.ErrorMessage = exception.Message;

			return result;
		}

		public bool IsValid => IsCredentialsValid && IsFolderPathValid;

		public bool IsCredentialsValid { get; set; }

		public bool IsFolderPathValid { get; set; }

		public bool IsCustomError { get; set; }

		public string ErrorMessage { get; set; }

		public bool CanRead { get; set; }

		public bool CanWrite { get; set; }

		public override string ToString()
		{
			// IsCustomError is checked first because an Exception result also has
			// IsCredentialsValid false, and would otherwise be reported as bad credentials.
			if (!IsValid)
			{
				if (IsCustomError) return ErrorMessage;

				return (!IsCredentialsValid) ? "The credentials are not valid." : "The folder is not accessible.";
			}

			return $"Valid Folder; Can Read: {CanRead}; Can Write: {CanWrite}";
		}
	}
}
