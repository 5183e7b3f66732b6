/*
 * Describes a destination for imported data by name, data type, supported measurements and
 * priority, and applies an import result, with optional metadata, to an assay protocol data hub.
 */
using System.Collections.Generic;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Data;
using NormeRex.ImportMethods;

namespace NormeRex.Desktop.Analysis.Models
{
	public interface IImportTarget
	{
		string ImportTargetName
		{
			get;
		}

		DataType DataType { get; }

		SupportedMeasurements Measurements { get; }

		int Priority { get; }

        void ApplyImportedData(AssayProtocolDataHub dataHub, ImportResult<double> importResult,
                               IEnumerable<MetaData> customMeta = null);
	}
}
