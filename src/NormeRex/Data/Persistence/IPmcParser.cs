/*
 * Declares how pad text is turned into containers of doubles, either checked against a given
 * layout and measurement set or parsed unconstrained, and how the same text is validated.
 */
using System.Collections.Generic;

using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence.Models;
using NormeRex.Data.Pmc;

namespace NormeRex.Data.Persistence
{
	public interface IPmcParser
	{
		/// <summary>
		/// Takes the whole text as one string, while the overload below takes it as a sequence of
		/// lines.
		/// </summary>
		Containers<double> Parse(string data, SupportedMeasurements measurements, BaseLayout layout, List<DataPointReference> dataPointReferences, bool denyMultiplePlate);

		Containers<double> Parse(IEnumerable<string> lines, SupportedMeasurements measurements, BaseLayout layout, List<DataPointReference> dataPointReferences, bool denyMultiplePlate);

		/// <summary>
		/// Parse pad without layout (pad persistence)
		/// </summary>
		Containers<double> ParseUnconstrained(IEnumerable<string> lines, SupportedMeasurements unrestrictedMeasurements, out SupportedMeasurements resolvedMeasurements);

		/// <summary>
		/// Unlike the parse methods, this yields a validation result rather than containers.
		/// </summary>
		PadValidationResult Validate(string data, SupportedMeasurements measurements, BaseLayout layout);
	}
}
