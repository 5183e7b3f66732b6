using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.ImportMethods.Custom.Kaleido40.Model;

namespace NormeRex.ImportMethods.Custom.Kaleido40
{
	/// <summary>
	/// The protocol of an export as the importers see it: the plate dimensions, the file version and its
	/// operations, each once with the number of times the protocol runs it.
	/// </summary>
	internal class ProtocolData
	{
		private exportProtocol Protocol { get; }

		public PlateDimensions Dimensions { get; }

		public Version Version { get; }

		public ProtocolData(exportProtocol protocol, Version version)
		{
			Protocol = protocol ?? throw new ArgumentNullException(nameof(protocol));
			Version = version;
			Dimensions = new PlateDimensions(protocol.plateMap.wellsX, protocol.plateMap.wellsY);
		}

		/// <summary>
		/// An operation repeated in a loop stands in the protocol once a run, under the same guid: it is one
		/// operation with that many repeats.
		/// </summary>
		public IEnumerable<UniqueOperation> GetOperations()
		{
			return (Protocol.measurementSequence?.operations ?? new operationBase[0])
				.GroupBy(o => o.guid)
				.Select(g => new UniqueOperation(g.First(), g.Count()));
		}
	}
}
