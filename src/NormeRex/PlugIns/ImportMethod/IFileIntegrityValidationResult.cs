/*
 * Read-only view of one file's integrity outcome, with its path and message.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	public interface IFileIntegrityValidationResult
	{
		string FilePath { get; }
		FileIntegrityValidationResultType Result { get; }
		string ErrorMessage { get; }
	}
}
