/*
 * Uses the plate importer unchanged: one channel, channel 1 result values, and endpoint, kinetic
 * or scan layout chosen from the operation.
 */
using System;
using NormeRex.ImportMethods.Custom.Kaleido40.Model;

namespace NormeRex.ImportMethods.Custom.Kaleido40
{
	internal class SingleChannelEndpointImporter : PlateOperationImporterBase<IOperationWithMode>
	{
		public SingleChannelEndpointImporter(IOperationWithMode op, PlateDimensions dimensions, int repeats, Version version)
			: base(op, dimensions, repeats, version)
		{ }
	}
}
