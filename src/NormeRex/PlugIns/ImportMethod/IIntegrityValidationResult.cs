/*
 * Per-file integrity outcomes that can be condensed into one summary, where allowFailures defaults
 * to false.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	using System.Collections.Generic;

	public interface IIntegrityValidationResult : IReadOnlyList<IFileIntegrityValidationResult>
	{
		IIntegrityValidationSummary GetIVSummary(bool allowFailures = false);
	}
}
