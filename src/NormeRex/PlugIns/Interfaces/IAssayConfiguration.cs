/*
 * Read-only view of an assay's layout and the measurements it supports.
 */
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;

namespace NormeRex.PlugIns.Interfaces
{
	public interface IAssayConfiguration
	{
		BaseLayout Layout { get;  }
		SupportedMeasurements SupportedMeasurements { get;}

	}
}
