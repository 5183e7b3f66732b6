/*
 * Records the integrity-check outcome for one file as a path, an outcome kind and a message. The
 * constructor is private, so instances come only from the static factories. Success and
 * Unsupported set the message to an empty string. Failed and CheckSumMissing take the message from
 * the caller.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	public enum FileIntegrityValidationResultType
	{
		Unsupported,
		Failed,
		Success,
		CheckSumMissing,
		Ignored
	}

	[System.Serializable]
	public class FileIntegrityValidationResult : IFileIntegrityValidationResult
	{
		/// <summary>
		/// Private, so that each factory always pairs an outcome kind with a matching message.
		/// </summary>
		private FileIntegrityValidationResult(string filePath, FileIntegrityValidationResultType result, string errorMessage)
		{
			this.FilePath = filePath;
			this.Result = result;
			this.ErrorMessage = errorMessage;
		}

		public string FilePath { get; }
		public FileIntegrityValidationResultType Result { get; }
		public string ErrorMessage { get; }

		public static FileIntegrityValidationResult Success(string filePath)
		{
			return new FileIntegrityValidationResult(filePath, FileIntegrityValidationResultType.Success, string.Empty);
		}

		public static FileIntegrityValidationResult Failed(string filePath, string errorMessage)
		{
			return new FileIntegrityValidationResult(filePath, FileIntegrityValidationResultType.Failed, errorMessage);
		}

		public static FileIntegrityValidationResult CheckSumMissing(string filePath, string errorMessage)
		{
			return new FileIntegrityValidationResult(filePath, FileIntegrityValidationResultType.CheckSumMissing, errorMessage);
		}

		public static FileIntegrityValidationResult Unsupported(string filePath)
		{
			return new FileIntegrityValidationResult(filePath, FileIntegrityValidationResultType.Unsupported, string.Empty);
		}
	}
}
